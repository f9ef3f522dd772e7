/*
 * Eases an orthographic camera so the whole board stays framed with margins. Once a
 * BoardReadyEvent arrives, each Update measures the bounds of all tiles' destination positions and
 * moves the camera toward that centre, changing the zoom so both width and height fit. A
 * DragStartedEvent disables the component, which stops Update and so freezes the camera, until a
 * DragFinishedEvent enables it again. The camera's starting z is kept so only x, y and size
 * change.
 */
using UnityEngine;

public class CameraBoardFitter : MonoBehaviour
{
    [SerializeField]
    float horizontalMargin = 0.1f;
    [SerializeField]
    float verticalMargin = 0.25f;
    [SerializeField]
    float speed = 5;

    /// <summary>
    /// Camera on this same GameObject; Awake reads it before anything else uses it.
    /// </summary>
    Camera followCamera;
    Vector3 originalPosition;
    /// <summary>
    /// False until BoardReadyEvent arrives; Update does nothing before then.
    /// </summary>
    bool isBoardReady;

    void Awake()
    {
        followCamera = GetComponent<Camera>();
        originalPosition = followCamera.transform.position;

        Singleton<EventManager>.Instance.AddListener<BoardReadyEvent>(OnBoardReady);
        Singleton<EventManager>.Instance.AddListener<DragStartedEvent>(OnDragStarted);
        Singleton<EventManager>.Instance.AddListener<DragFinishedEvent>(OnDragFinished);
    }

    void Update()
    {
        if (!isBoardReady)
        {
            return;
        }

        FitBoard();
    }

    /// <summary>
    /// Each call moves a fraction Time.deltaTime * speed of the remaining gap, so the camera eases
    /// in and slows near the target; at 60 fps with speed 5 that is about 0.083 of the gap per
    /// frame.
    /// </summary>
    void FitBoard()
    {
        Rect boardRect = CalculateBoardRect();
        Vector3 targetPosition = CalculateTargetPosition(boardRect);
        float targetSize = CalculateTargetSize(boardRect);
        
        followCamera.transform.position = Vector3.Lerp(followCamera.transform.position, targetPosition, Time.deltaTime * speed);
        followCamera.orthographicSize = Mathf.Lerp(followCamera.orthographicSize, targetSize, Time.deltaTime * speed);
    }

    /// <summary>
    /// Starts from inverted extremes so the first tile sets every bound. Each tile adds a 1x1
    /// square centred on its destination, so tiles still moving are framed where they will end up.
    /// If Tiles is empty the rect stays inverted.
    /// </summary>
    Rect CalculateBoardRect()
    {
        Rect boardRect = new Rect()
        {
            xMin = float.MaxValue,
            xMax = float.MinValue,
            yMin = float.MaxValue,
            yMax = float.MinValue
        };
        foreach (Tile tile in Singleton<BoardController>.Instance.Tiles)
        {
            Vector2 targetPosition = tile.DestinationPosition;
            boardRect.xMin = Mathf.Min(boardRect.xMin, targetPosition.x - 0.5f);
            boardRect.xMax = Mathf.Max(boardRect.xMax, targetPosition.x + 0.5f);
            boardRect.yMin = Mathf.Min(boardRect.yMin, targetPosition.y - 0.5f);
            boardRect.yMax = Mathf.Max(boardRect.yMax, targetPosition.y + 0.5f);
        }
        return boardRect;
    }

    Vector3 CalculateTargetPosition(Rect boardRect)
    {
        return new Vector3(boardRect.center.x, boardRect.center.y, originalPosition.z);
    }

    /// <summary>
    /// Margins scale with the current size, so they shift as the camera zooms. Example: width 6,
    /// height 8, aspect 0.5, size 5 gives (3 + 0.5) / 0.5 = 7 and 4 + 1.25 = 5.25; the larger, 7,
    /// is used so both axes fit.
    /// </summary>
    float CalculateTargetSize(Rect boardRect)
    {
        float horizontalOffset = horizontalMargin * followCamera.orthographicSize;
        float verticalOffset = verticalMargin * followCamera.orthographicSize;

        // Size is half the visible height, so half the board width is divided by aspect to convert
        // it into a height.
        float targetHorizontalSize = (boardRect.width / 2 + horizontalOffset) / followCamera.aspect;
        float targetVerticalSize = (boardRect.height / 2 + verticalOffset);
        return Mathf.Max(targetHorizontalSize, targetVerticalSize);
    }

    void OnBoardReady(BoardReadyEvent e)
    {
        isBoardReady = true;
    }

    void OnDragStarted(DragStartedEvent e)
    {
        enabled = false;
    }

    void OnDragFinished(DragFinishedEvent e)
    {
        enabled = true;
    }
}
