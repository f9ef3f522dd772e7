/// <summary>
/// Event carrying whether the screen should be frozen or released.
/// </summary>
public class FreezeScreenEvent : EventBase
{
    public readonly bool FreezeScreen;

    public FreezeScreenEvent(bool freezeScreen)
    {
        FreezeScreen = freezeScreen;
    }
}
