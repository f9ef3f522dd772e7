/*
 * Store popup driven by events. An IAPRequestedEvent hides the other UI panels, opens this panel,
 * routes back presses to the close button and refreshes the user from offline state. Closing with
 * the button reports a failed purchase and a failed store visit, while a PurchaseCompletedEvent
 * only shows the panels and closes.
 */
using UnityEngine;
using UnityEngine.UI;
using Valvirex.API;

public class IAPController : PopupPanel
{
	[Header("Buttons")]
	public Button Close;

	void Awake()
	{
		// Subscribing in Awake means the listeners exist before any Start runs.
		Singleton<EventManager>.Instance.AddListener<IAPRequestedEvent>(OnIAPRequested);
		Singleton<EventManager>.Instance.AddListener<PurchaseCompletedEvent>(OnPurchaseCompleted);
	}

	void Start()
	{
		Close.onClick.AddListener(ClosePanel);
		Close.onClick.AddListener(() =>
		{
			Singleton<EventManager>.Instance.Invoke(new ShowUIPanelsEvent());
			Singleton<EventManager>.Instance.Invoke(new PurchaseFailedEvent());
			AnalyticsController.LogEventStoreVisit(string.Empty, AnalyticsController.Outcome.FAIL);
		});
	}

	void OnIAPRequested(IAPRequestedEvent e)
	{
		Singleton<EventManager>.Instance.Invoke(new HideUIPanelsEvent());
		OpenPanel();
		// This replaces the back handler that OpenPanel just set, so a back press also sends the
		// failure events.
		Singleton<GlobalController>.Instance.OverrideOnBackPressed = Close.onClick.Invoke;
		Singleton<ServerAPI>.Instance.isOffline = false;
		StartCoroutine(Singleton<GlobalController>.Instance.UpdateUserFromOffline());
	}

	void OnPurchaseCompleted(PurchaseCompletedEvent e)
	{
		Singleton<EventManager>.Instance.Invoke(new ShowUIPanelsEvent());
		ClosePanel();
	}
}
