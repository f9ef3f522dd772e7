/// <summary>
/// Parameterless event signalling that no moves are left.
/// </summary>
public class OutOfMovesEvent : EventBase
{
}
