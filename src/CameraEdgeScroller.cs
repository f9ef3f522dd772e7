/*
 * Scrolls the camera during a drag when the pointer sits in a band along the screen edges. The
 * component starts disabled, DragStartedEvent switches it on and DragFinishedEvent switches it
 * off. Update scrolls only after BoardReadyEvent has set isBoardReady.
 */
using UnityEngine;

public class CameraEdgeScroller : MonoBehaviour
{
    Camera followCamera;
    Vector3 originalPosition;
    bool isBoardReady;

    [SerializeField] private float normalizedHorizontalEdgeWidth = 0.1f;
    [SerializeField] private float normalizedVerticalEdgeWidth = 0.2f;
    [SerializeField] private float scrollSpeed = 5f;
    [SerializeField] private float limitRadius = 25f;

    private void Awake()
    {
        this.followCamera = GetComponent<Camera>();
        this.originalPosition = this.followCamera.transform.position;

        Singleton<EventManager>.Instance.AddListener<BoardReadyEvent>(OnBoardReady);
        Singleton<EventManager>.Instance.AddListener<DragStartedEvent>(OnDragStarted);
        Singleton<EventManager>.Instance.AddListener<DragFinishedEvent>(OnDragFinished);

        // Starts off so that Update runs only between drag start and drag finish.
        this.enabled = false;
    }

    private void Update()
    {
        if (this.isBoardReady)
        {
            this.ScrollEdge();
        }
    }

    private void ScrollEdge()
    {
        Vector3 constrainedMousePosition =
            this.followCamera.ScreenToWorldPoint(Input.mousePosition);
        // Clamps the pointer's world point to limitRadius around the world origin. Beyond that
        // radius the clamped point moves inward on screen and can leave the edge band, which stops
        // scrolling in that direction.
        constrainedMousePosition = Vector3.ClampMagnitude(constrainedMousePosition, this.limitRadius);

        Vector3 mouseViewportPosition = this.followCamera.WorldToViewportPoint(constrainedMousePosition);

        float xScrollSpeed = this.CalculateXScrollSpeed(mouseViewportPosition);
        float yScrollSpeed = this.CalculateYScrollSpeed(mouseViewportPosition);

        this.followCamera.transform.position +=
            new Vector3(xScrollSpeed * Time.deltaTime, yScrollSpeed * Time.deltaTime, 0);
    }

    /// <summary>
    /// With the defaults, a viewport x of 0.05 is below 0.1 and gives -5 units per second, 0.95 is
    /// above 0.9 and gives +5, and anything between gives 0.
    /// </summary>
    private float CalculateXScrollSpeed(Vector3 mouseViewportPosition)
    {
        if (mouseViewportPosition.x < this.normalizedHorizontalEdgeWidth)
        {
            return -this.scrollSpeed;
        }
        else if (mouseViewportPosition.x > 1 - this.normalizedHorizontalEdgeWidth)
        {
            return this.scrollSpeed;
        }
        return 0;
    }

    /// <summary>
    /// Same rule for y, but with a wider band (0.2 by default).
    /// </summary>
    private float CalculateYScrollSpeed(Vector3 mouseViewportPosition)
    {
        if (mouseViewportPosition.y < this.normalizedVerticalEdgeWidth)
        {
            return -this.scrollSpeed;
        }
        else if (mouseViewportPosition.y > 1 - this.normalizedVerticalEdgeWidth)
        {
            return this.scrollSpeed;
        }
        return 0;
    }

    private void OnBoardReady(BoardReadyEvent e)
    {
        this.isBoardReady = true;
    }

    private void OnDragStarted(DragStartedEvent e)
    {
        this.enabled = true;
    }

    private void OnDragFinished(DragFinishedEvent e)
    {
        this.enabled = false;
    }
}
