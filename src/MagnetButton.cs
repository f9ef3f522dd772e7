/*
 * Runs a magnet booster that costs one gem per use. A click, when not already paying and not
 * blocked, checks connectivity. Online with enough gems, it raises MagnetUsedEvent and posts the
 * charge to the server. Offline, it deducts the gem locally and records the offline use. Short of
 * gems, it requests an in-app purchase and waits for the result. Once a FinalMergeEvent arrives or
 * the board has one tile group left, usage stays blocked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using UnityEngine.EventSystems;
using Valvirex.API;

public class MagnetButton : MonoBehaviour, IPointerClickHandler {
    private bool paying = false;

    /// <summary>
    /// Set by BlockMagnetUsage or by Update's single-group check; nothing in this class clears it.
    /// </summary>
    private bool usageBlocked = false;

    private const int MagnetPrice = 1;

    /// <summary>
    /// Seconds after a use before paying clears and another click is accepted.
    /// </summary>
    private float usageDelay = 0.5f;    

    private void Start() {
        Singleton<EventManager>.Instance.AddListener<FinalMergeEvent>(BlockMagnetUsage);
    }

    private void Update() {
        // ovo je fallback u slucaju da FinalMerge event ne uspe da bude certno prijavljen i MT zamrzava fajta
        if (Singleton<BoardController>.Instance.TileGroups.Count == 1) {
            usageBlocked = true;
        }
    }

    public void OnPointerClick(PointerEventData eventData) {
        if(!paying && !usageBlocked) {
            paying = true;
            ConnectionManager.ShouldDropErrorPopup = false;
            StartCoroutine(Singleton<ConnectionManager>.Instance.CheckInternetConnection((bool internetConnection) => {
                if (internetConnection) {
                    // A null current user also passes CanUse.
                    CanUse(() => {
                        UseMagnet(null);
                    }, () => {
                        // Short of gems: listen for the purchase outcome and clear paying at once,
                        // since no DelayNextUsage runs here.
                        Singleton<EventManager>.Instance.Invoke(new IAPRequestedEvent());
                        Singleton<EventManager>.Instance.AddListener<PurchaseCompletedEvent>(UseMagnet);
                        Singleton<EventManager>.Instance.AddListener<PurchaseFailedEvent>(StopWaitingOnPurchase);
                        paying = false;
                    });
                } else {
                    if (CanUseOffline()) {
                        UseMagnetOffline();
                    } else {
                        Singleton<EventManager>.Instance.Invoke(new IAPRequestedEvent());
                        Singleton<EventManager>.Instance.AddListener<PurchaseCompletedEvent>(UseMagnet);
                        Singleton<EventManager>.Instance.AddListener<PurchaseFailedEvent>(StopWaitingOnPurchase);
                        paying = false;
                    }
                }
            }));
        }       
    }

    private void BlockMagnetUsage(FinalMergeEvent e) {
        usageBlocked = true;
    }

    private void CanUse(UnityAction onSuccess, UnityAction onFailure) {
        if(PlayerData.currentUser == null || PlayerData.currentUser.gems >= MagnetPrice) {
            onSuccess();
        } else {
            onFailure();
        }
    }

    /// <summary>
    /// A non-null e means it was called as the PurchaseCompletedEvent handler. In that case it
    /// first removes both purchase listeners, so a later purchase does not fire another magnet.
    /// </summary>
    private void UseMagnet(PurchaseCompletedEvent e) {
            if(e != null) {
                StopWaitingOnPurchase(null);
            }
            PayForUsage();
            Singleton<EventManager>.Instance.Invoke(new MagnetUsedEvent());
    }

    /// <summary>
    /// With no current user, the magnet still fires but no gem is charged.
    /// </summary>
    private void UseMagnetOffline() {
        StartCoroutine(DelayNextUsage());
        if(PlayerData.currentUser != null) {
            PlayerData.currentUser.gems -= MagnetPrice;
            GlobalController.UpdateUsedGemsOffline(MagnetPrice);
            GlobalController.SaveCachedUser(PlayerData.currentUser);
        }
        Singleton<EventManager>.Instance.Invoke(new MagnetUsedEvent());
    }

    private bool CanUseOffline() {
        if(PlayerData.currentUser == null || PlayerData.currentUser.gems >= MagnetPrice) {
            return true;
        } else {
            return false;
        }
    }

    private void StopWaitingOnPurchase(PurchaseFailedEvent e) {
        Singleton<EventManager>.Instance.RemoveListener<PurchaseCompletedEvent>(UseMagnet);
        Singleton<EventManager>.Instance.RemoveListener<PurchaseFailedEvent>(StopWaitingOnPurchase);
    }

    private void PayForUsage() {
        StartCoroutine(DelayNextUsage());
        // On a non-null result, the server's gem count replaces the local one and is cached.
        // MagnetUsedEvent has already been raised without waiting.
        Valvirex.API.Purchases.Post("magnet-booster", (Valvirex.API.Purchases result) => {
            if (result != null) {
                PlayerData.currentUser.gems = result.user.gems;
                GlobalController.SaveCachedUser(PlayerData.currentUser);
            }
        });        
    }

    private IEnumerator DelayNextUsage() {
        yield return new WaitForSeconds(usageDelay);
        paying = false;
    }
}
