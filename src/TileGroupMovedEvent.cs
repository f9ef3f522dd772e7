/// <summary>
/// Carries the group that moved.
/// </summary>
public class TileGroupMovedEvent : EventBase
{
    public readonly TileGroup TileGroup;

    public TileGroupMovedEvent(TileGroup tileGroup)
    {
        this.TileGroup = tileGroup;
    }
}
