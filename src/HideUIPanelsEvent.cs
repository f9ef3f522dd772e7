/// <summary>
/// Parameterless event requesting that the UI panels be hidden.
/// </summary>
public class HideUIPanelsEvent : EventBase
{
}
