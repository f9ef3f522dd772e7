/// <summary>
/// Event carrying the tile group for which a close match was reported.
/// </summary>
public class CloseMatchReportedEvent : EventBase
{
    public readonly TileGroup TileGroup;

    public CloseMatchReportedEvent(TileGroup tileGroup)
    {
        this.TileGroup = tileGroup;
    }
}
