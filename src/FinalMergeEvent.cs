/// <summary>
/// Parameterless event raised by WinEffects when only one tile group remains.
/// </summary>
public class FinalMergeEvent : EventBase
{
}
