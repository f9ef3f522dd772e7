/// <summary>
/// Raised with no data to ask for an in-app purchase flow.
/// </summary>
public class IAPRequestedEvent : EventBase
{
}
