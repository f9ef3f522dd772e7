/// <summary>
/// Parameterless event signalling that a purchase completed.
/// </summary>
public class PurchaseCompletedEvent : EventBase
{
}
