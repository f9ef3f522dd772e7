/// <summary>
/// Event naming the tile group the player has started dragging.
/// </summary>
public class DragStartedEvent : EventBase
{
    public readonly TileGroup TileGroup;

    public DragStartedEvent(TileGroup tileGroup)
    {
        this.TileGroup = tileGroup;
    }
}
