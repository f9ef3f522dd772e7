/// <summary>
/// Parameterless event raised by BoardSpawner after the spawned groups are positioned.
/// </summary>
public class BoardReadyEvent : EventBase
{
}
