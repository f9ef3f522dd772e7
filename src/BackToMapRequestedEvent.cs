/// <summary>
/// Parameterless event signalling a request to return to the map.
/// </summary>
public class BackToMapRequestedEvent : EventBase
{
}
