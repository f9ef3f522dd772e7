/// <summary>
/// Parameterless event signalling that the current game was lost.
/// </summary>
public class GameLostEvent : EventBase
{
}
