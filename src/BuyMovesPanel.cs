/*
 * Runs the popup that offers extra moves when the player runs out: it opens on OutOfMovesEvent and
 * offers a gem purchase, a reward video, or declining, which raises GameLostEvent. A buy click
 * first checks connectivity. Online with enough gems, it posts the charge to the server and grants
 * moves. Offline, it deducts gems locally and records the offline use. Short of gems, either way
 * it requests an in-app purchase and waits for PurchaseCompletedEvent or PurchaseFailedEvent. The
 * paying flag ignores further clicks until DelayNextUsage clears it or the in-app purchase branch
 * resets it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using Valvirex.API;

public class BuyMovesPanel : PopupPanel {
    [SerializeField]
    Button buyMovesButton;
    [SerializeField]
    Button buyMovesButtonContainer;
    [SerializeField]
    private Button noThanksButton;

    [SerializeField]
    private Button rewardVideoButton;

    /// <summary>
    /// Seconds after a completed buy before paying is cleared and a new buy click is accepted.
    /// </summary>
    private float usageDelay = 1.0f;

    /// <summary>
    /// Set on a buy click; while it is true, clicks do nothing. It is cleared after usageDelay by
    /// DelayNextUsage, or at once when the flow hands off to an in-app purchase.
    /// </summary>
    private bool paying = false;

    /// <summary>
    /// Gem cost of the offer: a user with 3 gems can buy, while one with 1 gem is sent to the
    /// in-app purchase branch.
    /// </summary>
    private const int Price = 2;

    private const int MovesGainedCount = 2;

    /// <summary>
    /// Subscribing to OutOfMovesEvent here is what makes the panel open itself when the counter
    /// reaches zero.
    /// </summary>
    private void Awake() {
        buyMovesButton.onClick.AddListener(OnBuyMovesButtonClick);
        noThanksButton.onClick.AddListener(OnNoThanksButtonClick);
        rewardVideoButton.onClick.AddListener(OnRewardVideoButtonClick);

        Singleton<EventManager>.Instance.AddListener<OutOfMovesEvent>(OnOutOfMoves);
    }

    private void UpdateText() {
    }

    /// <summary>
    /// A null current user also passes, so the purchase proceeds. For example, 2 gems runs
    /// onSuccess and 1 gem runs onFailure.
    /// </summary>
    private void CanBuyMoves(UnityAction onSuccess, UnityAction onFailure) {
        if(PlayerData.currentUser == null || PlayerData.currentUser.gems >= Price) {
            onSuccess();
        } else {
            onFailure();
        }
    }

    /// <summary>
    /// Same test as CanBuyMoves, returned as a bool for the offline branch.
    /// </summary>
    private bool CanBuyMovesOffline() {
        if(PlayerData.currentUser == null || PlayerData.currentUser.gems >= Price) {
            return true;
        } else {
            return false;
        }
    }

    private void OnBuyMovesButtonClick() {
        if (!paying) {
            paying = true;
            ConnectionManager.ShouldDropErrorPopup = false;
            // The connectivity check runs as a coroutine and reports its result through this
            // callback.
            StartCoroutine(Singleton<ConnectionManager>.Instance.CheckInternetConnection((bool internetConnection) => {
                if (internetConnection) {
                    CanBuyMoves(() => {
                            // Passes null because no purchase event is involved on this path.
                            BuyMoves(null);
                        }, () => {
                            // Short of gems: ask for an in-app purchase. A completed purchase then
                            // runs BuyMoves, and a failed one runs StopWaitingOnPurchase, which
                            // removes both listeners.
                            Singleton<EventManager>.Instance.Invoke(new IAPRequestedEvent());
                            Singleton<EventManager>.Instance.AddListener<PurchaseCompletedEvent>(BuyMoves);
                            Singleton<EventManager>.Instance.AddListener<PurchaseFailedEvent>(StopWaitingOnPurchase);
                            // No DelayNextUsage runs on this branch, so paying is cleared here.
                            paying = false;
                        });
                } else {
                    if (CanBuyMovesOffline()) {
                        BuyMovesOffline();
                    } else {
                        Singleton<EventManager>.Instance.Invoke(new IAPRequestedEvent());
                        Singleton<EventManager>.Instance.AddListener<PurchaseCompletedEvent>(BuyMoves);
                        Singleton<EventManager>.Instance.AddListener<PurchaseFailedEvent>(StopWaitingOnPurchase);
                        paying = false;
                    }
                }
            }));
        }
    }

    /// <summary>
    /// Shows a reward video if one is loaded, otherwise grants the moves directly. Either way the
    /// panel closes and the video button is hidden two seconds later.
    /// </summary>
    private void OnRewardVideoButtonClick() {
        if (Singleton<AdManager>.Instance.IsRewardVideoLoaded()) {
            Singleton<AdManager>.Instance.ShowRewardVideo();
        } else {
            Singleton<EventManager>.Instance.Invoke(new MovesBoughtEvent(MovesGainedCount));
        }

        ClosePanel();
        StartCoroutine(HideRewardVideoButton());
    }

    /// <summary>
    /// After 2 seconds, hides the video button and sets the buy button container's local x to 0.
    /// </summary>
    IEnumerator HideRewardVideoButton() {
        yield return new WaitForSeconds(2f);

        rewardVideoButton.gameObject.SetActive(false);
        Vector3 containerPosition = buyMovesButtonContainer.gameObject.GetComponent<RectTransform>().localPosition;
        containerPosition.x = 0;
        buyMovesButtonContainer.gameObject.GetComponent<RectTransform>().localPosition = containerPosition;
    }

    /// <summary>
    /// Runs both from the online click path with null and as the PurchaseCompletedEvent handler.
    /// The moves are granted without waiting for the server reply.
    /// </summary>
    private void BuyMoves(PurchaseCompletedEvent e) {       
            PayForMoves();
            ClosePanel();
            Singleton<EventManager>.Instance.Invoke(new MovesBoughtEvent(MovesGainedCount));
    }

    /// <summary>
    /// Spends Price from the cached user, records it with UpdateUsedGemsOffline, saves the cache,
    /// then closes the panel and grants the moves.
    /// </summary>
    private void BuyMovesOffline() {
        StartCoroutine(DelayNextUsage());
        PlayerData.currentUser.gems -= Price;
        GlobalController.UpdateUsedGemsOffline(Price);
        GlobalController.SaveCachedUser(PlayerData.currentUser);
        ClosePanel();
        Singleton<EventManager>.Instance.Invoke(new MovesBoughtEvent(MovesGainedCount));
    }

    private void StopWaitingOnPurchase(PurchaseFailedEvent e) {
        Singleton<EventManager>.Instance.RemoveListener<PurchaseCompletedEvent>(BuyMoves);
        Singleton<EventManager>.Instance.RemoveListener<PurchaseFailedEvent>(StopWaitingOnPurchase);
    }

    /// <summary>
    /// Posts a "moves" purchase. On a non-null result, the server's gem count replaces the local
    /// one and is cached.
    /// </summary>
    private void PayForMoves() {
        StartCoroutine(DelayNextUsage());
        Valvirex.API.Purchases.Post("moves", (Valvirex.API.Purchases result) => {
            if(result != null) {
                PlayerData.currentUser.gems = result.user.gems;
                GlobalController.SaveCachedUser(PlayerData.currentUser);
            }
        });
    }

    /// <summary>
    /// With usageDelay at 1 s, a second click within a second of a buy is ignored.
    /// </summary>
    private IEnumerator DelayNextUsage() {
        yield return new WaitForSeconds(usageDelay);
        paying = false;
    }

    private void OnNoThanksButtonClick() {
        ClosePanel();
        Singleton<EventManager>.Instance.Invoke(new GameLostEvent());
    }

    private void OnOutOfMoves(OutOfMovesEvent e) {
        OpenPanel();
        
        // While the panel is open, the back key acts like No Thanks.
        Singleton<GlobalController>.Instance.OverrideOnBackPressed = Back;
    }

    private void Back() {
        ClosePanel();
        Singleton<EventManager>.Instance.Invoke(new GameLostEvent());
    }
}
