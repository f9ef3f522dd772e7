/// <summary>
/// Event naming the tile group whose drag has just finished.
/// </summary>
public class DragFinishedEvent : EventBase
{
    public readonly TileGroup TileGroup;

    public DragFinishedEvent(TileGroup tileGroup)
    {
        this.TileGroup = tileGroup;
    }
}
