/// <summary>
/// Carries the group left after the merge; a count of one group means the board is finished.
/// </summary>
public class TileGroupMergedEvent : EventBase
{
    public readonly TileGroup ResultTileGroup;

    public TileGroupMergedEvent(TileGroup resultTileGroup)
    {
        this.ResultTileGroup = resultTileGroup;
    }
}
