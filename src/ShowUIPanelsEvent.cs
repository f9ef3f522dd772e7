/// <summary>
/// Parameterless event requesting that the UI panels be shown.
/// </summary>
public class ShowUIPanelsEvent : EventBase
{
}
