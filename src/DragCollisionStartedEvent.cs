/// <summary>
/// Event naming the tile group whose drag collision started; its tiles highlight.
/// </summary>
public class DragCollisionStartedEvent : EventBase
{
    public readonly TileGroup TileGroup;

    public DragCollisionStartedEvent(TileGroup tileGroup)
    {
        this.TileGroup = tileGroup;
    }
}
