/*
 * Popup shown when a LivesDepletedEvent fires. While it is open it shows the time until the next
 * life, and it offers a full refill for 10 gems. On click it checks the connection. If the user
 * has enough gems it refills at once: online through a server purchase, offline by spending cached
 * gems. Otherwise it raises IAPRequestedEvent and waits for PurchaseCompletedEvent, which refills,
 * or PurchaseFailedEvent, which stops waiting. Closing or refilling raises PostGameEvent when in
 * the Game scene, with true as its first argument only after a refill.
 */
using System;
using Valvirex.API;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Purchase = Valvirex.API.Purchases;

public class LivesDepletedPanel : PopupPanel
{
    [SerializeField] Button refillLivesButton;
    [SerializeField] Button closeButton;

    [SerializeField] TextMeshProUGUI timerText;
    [SerializeField] TextMeshProUGUI timerTextFlat;

    /// <summary>
    /// Shows only the Minutes and Seconds parts of the TimeSpan, so 4 min 7 s displays as "04:07".
    /// </summary>
    static readonly string TimeSpanFormatString = "{0:00}:{1:00}";

    static readonly int RefillPrice = 10;

    static readonly string PurchaseID = "lives";

    void Awake()
    {
        Singleton<EventManager>.Instance.AddListener<LivesDepletedEvent>(OnLivesDepleted);

        refillLivesButton.onClick.AddListener(OnRefillLivesButtonClick);
        closeButton.onClick.AddListener(OnCloseButtonClick);
    }

    void Update()
    {
        UpdateTimerText();
    }

    void UpdateTimerText()
    {
        TimeSpan timeSpan = LivesController.TimeUntilRegeneration;
        // Runs every frame while the panel is active; the flat text copies the main text so both
        // labels match.
        timerText.text = string.Format(TimeSpanFormatString, timeSpan.Minutes, timeSpan.Seconds);
        timerTextFlat.text = timerText.text;
    }

    void OnRefillLivesButtonClick()
    {
        // Static flag, cleared before the connection check starts.
        ConnectionManager.ShouldDropErrorPopup = false;
        StartCoroutine(Singleton<ConnectionManager>.Instance.CheckInternetConnection(internetConnection =>
       {
           if (internetConnection)
           {
               if (CanRefill)
               {
                   Refill(null);
               }
               else
               {
                   // Both listeners must be added before the request is raised. Refill then runs
                   // on purchase success, and StopWaitingOnPurchase removes both listeners on
                   // failure.
                   Singleton<EventManager>.Instance.AddListener<PurchaseCompletedEvent>(Refill);
                   Singleton<EventManager>.Instance.AddListener<PurchaseFailedEvent>(StopWaitingOnPurchase);
                   Singleton<EventManager>.Instance.Invoke<IAPRequestedEvent>(new IAPRequestedEvent());
               }
           }
           else
           {
               if (CanRefillOffline())
               {
                   RefillOffline();
               }
               else
               {
                   Singleton<EventManager>.Instance.Invoke<IAPRequestedEvent>(new IAPRequestedEvent());
                   Singleton<EventManager>.Instance.AddListener<PurchaseCompletedEvent>(Refill);
                   Singleton<EventManager>.Instance.AddListener<PurchaseFailedEvent>(StopWaitingOnPurchase);
               }
           }
       }));
    }

    /// <summary>
    /// Enough gems means strictly more than RefillPrice, so exactly 10 gems is not enough. A null
    /// user counts as able to refill.
    /// </summary>
    bool CanRefill => PlayerData.currentUser == null || PlayerData.currentUser.gems > RefillPrice;

    /// <summary>
    /// Also a PurchaseCompletedEvent handler; the direct path passes null because the event is not
    /// read.
    /// </summary>
    void Refill(PurchaseCompletedEvent e)
    {
        PayForRefill();
        AnalyticsController.LogEventBoosterUsed("lives");
        LivesController.Count = LivesController.MaxLives;
        OnPostRefill();
    }

    /// <summary>
    /// Offline path: deducts gems locally, adds the spend to the offline record and saves the
    /// cached user, with no server call.
    /// </summary>
    void RefillOffline()
    {
        PlayerData.currentUser.gems -= RefillPrice;
        AnalyticsController.LogEventBoosterUsed("lives");
        LivesController.Count = LivesController.MaxLives;
        GlobalController.UpdateUsedGemsOffline(RefillPrice);
        GlobalController.SaveCachedUser(PlayerData.currentUser);
        OnPostRefill();
    }

    bool CanRefillOffline()
    {
        return PlayerData.currentUser == null || PlayerData.currentUser.gems > RefillPrice;
    }

    void StopWaitingOnPurchase(PurchaseFailedEvent e)
    {
        Singleton<EventManager>.Instance.RemoveListener<PurchaseCompletedEvent>(Refill);
        Singleton<EventManager>.Instance.RemoveListener<PurchaseFailedEvent>(StopWaitingOnPurchase);
    }

    /// <summary>
    /// Deducts gems locally first so the UI updates at once. When the server replies with a
    /// non-null result, its gem count replaces the local one and the user is cached again.
    /// </summary>
    void PayForRefill()
    {
        if (PlayerData.currentUser != null)
        {
            PlayerData.currentUser.gems -= RefillPrice;
        }

        Purchase.Post(PurchaseID, result =>
        {
           if (result != null)
           {
               PlayerData.currentUser.gems = result.user.gems;
               GlobalController.SaveCachedUser(PlayerData.currentUser);
           }
        });
    }

    void OnCloseButtonClick()
    {
        ClosePanel();
        if (SceneManager.GetActiveScene().name == SceneName.Game)
        {
            Singleton<EventManager>.Instance.Invoke<PostGameEvent>(new PostGameEvent(false, false));
        }
    }

    void OnPostRefill()
    {
        ClosePanel();
        if (SceneManager.GetActiveScene().name == SceneName.Game)
        {
            Singleton<EventManager>.Instance.Invoke<PostGameEvent>(new PostGameEvent(true, false));
        }
        if (Singleton<PointsController>.Instance != null)
        {
            Singleton<PointsController>.Instance.Refresh();
        }
    }

    /// <summary>
    /// Routes the back button to the close handler while the popup is open.
    /// </summary>
    void OnLivesDepleted(LivesDepletedEvent e)
    {
        OpenPanel();
        Singleton<GlobalController>.Instance.OverrideOnBackPressed = OnCloseButtonClick;
    }
}
