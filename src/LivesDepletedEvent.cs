/// <summary>
/// Raised with no data when lives run out; it opens LivesDepletedPanel.
/// </summary>
public class LivesDepletedEvent : EventBase
{
}
