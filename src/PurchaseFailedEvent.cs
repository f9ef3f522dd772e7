/// <summary>
/// Parameterless event signalling that a purchase failed.
/// </summary>
public class PurchaseFailedEvent : EventBase
{
}
