/*
 * Drags a tile's whole group with the pointer. Begin and end of a drag raise DragStartedEvent and
 * DragFinishedEvent, OnDrag only stores the latest pointer data, and Update moves the group every
 * frame while dragging. The group grows toward a scale of 1.3 while held and returns to normal on
 * release.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TileDrag : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler {
    private Tile tile;
    private bool isDragging;
    private PointerEventData lastEventData;
    [SerializeField] private AudioClip pickedUp;

    private void Awake() {
        tile = GetComponent<Tile>();
    }

    private void Update() {
        if (isDragging) {
            DragTile();
        }
    }

    public void OnBeginDrag(PointerEventData eventData) {
        isDragging = true;
        lastEventData = eventData;
        Singleton<EventManager>.Instance.Invoke(new DragStartedEvent(tile.TileGroup));
        AudioController.PlaySound(pickedUp);
        // The group becomes the last sibling so it is drawn above the other groups while dragged.
        tile.TileGroup.gameObject.transform.SetAsLastSibling();
    }

    public void OnDrag(PointerEventData eventData) {
        lastEventData = eventData;
    }

    public void OnEndDrag(PointerEventData eventData) {
        isDragging = false;
        lastEventData = eventData;
        Singleton<EventManager>.Instance.Invoke(new DragFinishedEvent(tile.TileGroup));
        tile.TileGroup.transform.localScale = new Vector3(1f, 1f, 1f);
    }

    private void DragTile() {
        Vector2 tilePosition = transform.position;
        // The world point comes from Camera.main, and z is dropped by the Vector2 conversion.
        Vector2 pointerPosition = Camera.main.ScreenToWorldPoint(lastEventData.position);
        Vector2 offset = pointerPosition - tilePosition;

        // The offset runs from the grabbed tile to the pointer, so the grabbed tile lands under
        // the pointer.
        tile.TileGroup.DestinationPosition = tile.TileGroup.transform.position + (Vector3) offset;
        tile.TileGroup.MoveInstantly();
        // Scale grows by 0.05 per frame and stops once either axis reaches 1.3, which takes about
        // six frames starting from 1.0.
        if (tile.TileGroup.transform.localScale.x < 1.3f) {
            if (tile.TileGroup.transform.localScale.y < 1.3f) {
                tile.TileGroup.transform.localScale += new Vector3(0.05f, 0.05f, 0f);
            }
        }
    }
}
