/*
 * Moves a particle system to the pointer every frame and plays it only between DragStartedEvent
 * and DragFinishedEvent.
 */
using UnityEngine;

public class DragEffects : MonoBehaviour
{
    [SerializeField] private ParticleSystem dragParticles;

    private void Awake()
    {
        Singleton<EventManager>.Instance.AddListener<DragStartedEvent>(OnDragStarted);
        Singleton<EventManager>.Instance.AddListener<DragFinishedEvent>(OnDragFinished);
    }

    private void Update()
    {
        this.FollowDrag();
    }

    private void FollowDrag()
    {
        Vector3 newPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // Keeps the particles' own depth instead of the depth ScreenToWorldPoint returns for the
        // pointer, which lies on the camera's plane.
        newPosition.z = this.dragParticles.transform.position.z;
        this.dragParticles.transform.position = newPosition;
    }

    private void OnDragStarted(DragStartedEvent e)
    {
        this.dragParticles.Play();
    }

    private void OnDragFinished(DragFinishedEvent e)
    {
        this.dragParticles.Stop();
    }
}
