/// <summary>
/// Event sent after a game, carrying whether it was won and whether the level should be replayed.
/// </summary>
public class PostGameEvent : EventBase
{
    public readonly bool ShouldReplayLevel;
    public readonly bool GameWon;

    public PostGameEvent(bool shouldReplayLevel, bool gameWon)
    {
        this.ShouldReplayLevel = shouldReplayLevel;
        this.GameWon = gameWon;
    }
}
