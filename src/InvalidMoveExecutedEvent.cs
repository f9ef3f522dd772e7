/// <summary>
/// Event naming the tile group whose move was invalid; it triggers the camera shake and the tile
/// flash.
/// </summary>
public class InvalidMoveExecutedEvent : EventBase
{
    public readonly TileGroup TileGroup;

    public InvalidMoveExecutedEvent(TileGroup tileGroup)
    {
        this.TileGroup = tileGroup;
    }
}
