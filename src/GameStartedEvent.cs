/// <summary>
/// Event carrying the CrozzleBoard that BoardSpawner builds the board from.
/// </summary>
public class GameStartedEvent : EventBase
{
    public readonly CrozzleBoard CrozzleBoard;
    public GameStartedEvent(CrozzleBoard crozzleBoard)
    {
        this.CrozzleBoard = crozzleBoard;
    }
}
