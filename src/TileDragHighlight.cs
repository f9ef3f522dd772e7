/*
 * Drives a tile's IsHighlighted animator flag from drag events. The flag is on while the tile's
 * group is being dragged or is in a drag collision, and goes off when either ends. Every tile
 * hears every event, so each handler compares the event's group with this tile's group and ignores
 * the rest.
 */
using UnityEngine;

public class TileDragHighlight : MonoBehaviour
{
    private Tile tile;
    private Animator animator;

    /// <summary>
    /// Must match a bool parameter in the tile's animator controller.
    /// </summary>
    static readonly string IsHighlightedAnimatorParameterName = "IsHighlighted";

    private void Awake()
    {
        // Tile and Animator are looked up on this same object.
        this.tile = GetComponent<Tile>();
        this.animator = GetComponent<Animator>();

        Singleton<EventManager>.Instance.AddListener<DragStartedEvent>(OnDragStarted);
        Singleton<EventManager>.Instance.AddListener<DragFinishedEvent>(OnDragFinished);
        Singleton<EventManager>.Instance.AddListener<DragCollisionStartedEvent>(OnDragCollisionStarted);
        Singleton<EventManager>.Instance.AddListener<DragCollisionFinishedEvent>(OnDragCollisionFinished);
    }

    private void StartHighlight()
    {
        this.animator.SetBool(IsHighlightedAnimatorParameterName, true);
    }

    private void StopHighlight()
    {
        this.animator.SetBool(IsHighlightedAnimatorParameterName, false);
    }

    private void OnDragStarted(DragStartedEvent e)
    {
        // Reference comparison, so a tile reacts only to events about its own current group.
        if (e.TileGroup == this.tile.TileGroup)
        {
            this.StartHighlight();
        }
    }

    private void OnDragFinished(DragFinishedEvent e)
    {
        if (e.TileGroup == this.tile.TileGroup)
        {
            this.StopHighlight();
        }
    }

    private void OnDragCollisionStarted(DragCollisionStartedEvent e)
    {
        if (e.TileGroup == this.tile.TileGroup)
        {
            this.StartHighlight();
        }
    }

    private void OnDragCollisionFinished(DragCollisionFinishedEvent e)
    {
        if (e.TileGroup == this.tile.TileGroup)
        {
            this.StopHighlight();
        }
    }
}
