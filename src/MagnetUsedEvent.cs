/// <summary>
/// Parameterless event signalling that the magnet was used.
/// </summary>
public class MagnetUsedEvent : EventBase
{
}
