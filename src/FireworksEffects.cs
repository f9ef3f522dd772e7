/*
 * Once a merge leaves a single tile group, moves this object each frame along an outward spiral
 * around the world origin, keeping its own z.
 */
using UnityEngine;

public class FireworksEffects : MonoBehaviour
{
    [SerializeField] private float rotationSpeed;
    [SerializeField] private float movementSpeed;

    private bool isPlaying;
    private float currentRotation;
    private float currentMovement;

    private void Awake()
    {
        Singleton<EventManager>.Instance.AddListener<TileGroupMergedEvent>(OnTileGroupMerged);
    }

    private void Update()
    {
        if (this.isPlaying)
        {
            this.UpdatePosition();
        }
    }

    private void UpdatePosition()
    {
        this.currentRotation += this.rotationSpeed * Time.deltaTime;
        this.currentMovement += this.movementSpeed * Time.deltaTime;

        // Rotates the up vector by currentRotation degrees about z and scales it by
        // currentMovement: a rotation of 90 and a movement of 2 give (-2, 0).
        Vector3 newPosition = Quaternion.AngleAxis(this.currentRotation, Vector3.forward) * Vector3.up
            * this.currentMovement;
        newPosition.z = this.transform.position.z;
        this.transform.position = newPosition;
    }

    private void OnTileGroupMerged(TileGroupMergedEvent e)
    {
        if (Singleton<BoardController>.Instance.TileGroups.Count == 1)
        {
            // Nothing in this component turns playback off again.
            this.isPlaying = true;
        }
    }
}
