/// <summary>
/// Parameterless event signalling that the super magnet was used.
/// </summary>
public class SuperMagnetUsedEvent : EventBase
{
}
