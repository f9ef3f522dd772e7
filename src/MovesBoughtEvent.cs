/// <summary>
/// Event carrying how many moves were bought in a purchase.
/// </summary>
public class MovesBoughtEvent : EventBase
{
    public readonly int Count;

    public MovesBoughtEvent(int count)
    {
        Count = count;
    }
}
