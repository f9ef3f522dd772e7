/*
 * Shakes the camera after an invalid move by offsetting it randomly around the position captured
 * when the shake started, with a strength that decays over time.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    Camera shakeCamera;
    Vector3 originalPosition;
    float currentShake = 0f;

    [SerializeField] private float strength = 0.25f;
    [SerializeField] private float decay = 1f;

    private void Awake()
    {
        this.shakeCamera = GetComponent<Camera>();
        Singleton<EventManager>.Instance.AddListener<InvalidMoveExecutedEvent>(OnInvalidMoveExecuted);
    }

    private void Update()
    {
        this.ApplyDisplacement();
        this.ApplyDecay();
    }

    private void ApplyDisplacement()
    {
        if (this.currentShake > 0)
        {
            Vector3 displacement = (Vector3)Random.insideUnitCircle * this.currentShake;
            this.shakeCamera.transform.position = this.originalPosition + displacement;
        }
    }

    private void ApplyDecay()
    {
        // Keeps decreasing past zero; ApplyDisplacement skips any value that is not positive.
        this.currentShake -= this.decay * Time.deltaTime;
    }

    private void Shake()
    {
        this.originalPosition = this.shakeCamera.transform.position;
        // Adds strength to any leftover shake but never goes below strength: 0.1 left over becomes
        // 0.35, while a decayed -2 becomes 0.25.
        this.currentShake = Mathf.Max(this.currentShake + this.strength, this.strength);
    }

    private void OnInvalidMoveExecuted(InvalidMoveExecutedEvent e)
    {
        this.Shake();
    }
}
