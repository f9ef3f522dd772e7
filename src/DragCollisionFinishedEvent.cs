/// <summary>
/// Event naming the tile group whose drag collision ended; its tiles unhighlight.
/// </summary>
public class DragCollisionFinishedEvent : EventBase
{
    public readonly TileGroup TileGroup;

    public DragCollisionFinishedEvent(TileGroup tileGroup)
    {
        this.TileGroup = tileGroup;
    }
}
