/// <summary>
/// An empty abstract class with no members, usable only as a shared base type.
/// </summary>
public abstract class EventBase
{
}
