/// <summary>
/// Carries the new lives count, which PointsController shows directly.
/// </summary>
public class LivesCountChangedEvent : EventBase
{
    public readonly int CurrentLivesCount;

    public LivesCountChangedEvent(int currentLivesCount)
    {
        CurrentLivesCount = currentLivesCount;
    }
}
