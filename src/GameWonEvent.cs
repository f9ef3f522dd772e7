/// <summary>
/// Parameterless event raised by WinEffects after its win effects finish.
/// </summary>
public class GameWonEvent : EventBase
{
}
