/*
 * Replaces the three offered level-select topics with three random boards from the cached reroll
 * pool, at a cost of RerollPrice gems. Online with enough gems, or with no user, it rerolls and
 * then posts the purchase. Without enough gems, online or offline, it opens the store and rerolls
 * when a PurchaseCompletedEvent arrives. Offline with enough gems, it rerolls and deducts the gems
 * locally. After each pick, the normal and hard pools are topped up from the server when they fall
 * below 18 and 6 boards.
 */
using UnityEngine;
using System;
using Valvirex.API;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

public class RerollController : MonoBehaviour
{
    public Animator levelSelectPanel;

    /// <summary>
    /// Gems per reroll; checked before every reroll and deducted locally when offline.
    /// </summary>
    private const int RerollPrice = 1;

    public void OnRerollClicked()
    {
        ConnectionManager.ShouldDropErrorPopup = false;
        StartCoroutine(Singleton<ConnectionManager>.Instance.CheckInternetConnection((internetConnection) => {
            if (internetConnection)
            {
                // Online, payment is posted only after Reroll succeeds, so a pool with fewer than
                // three boards costs nothing.
                CanReroll(() =>
                {
                    if (Reroll())
                    {
                        PayForReroll();
                    }
                }, () => {
                    Singleton<EventManager>.Instance.Invoke(new IAPRequestedEvent());
                    // Reroll waits for a purchase; both listeners are removed when it completes or
                    // fails.
                    Singleton<EventManager>.Instance.AddListener<PurchaseCompletedEvent>(Reroll);
                    Singleton<EventManager>.Instance.AddListener<PurchaseFailedEvent>(StopWaitingOnPurchase);
                });
            }
            else if (CanRerollOffline())
            {
                RerollOffline();
            }
            else {
                Singleton<EventManager>.Instance.Invoke(new IAPRequestedEvent());
                Singleton<EventManager>.Instance.AddListener<PurchaseCompletedEvent>(Reroll);
                Singleton<EventManager>.Instance.AddListener<PurchaseFailedEvent>(StopWaitingOnPurchase);
            }
        }));
    }

    private void CanReroll(Action onSuccess, Action onFailure)
    {
        // A null user passes, and so does an exact balance: 1 gem against a price of 1 succeeds.
        if (PlayerData.currentUser == null || PlayerData.currentUser.gems >= RerollPrice)
        {
            onSuccess();
        }
        else
        {
            onFailure();
        }
    }

    private bool CanRerollOffline()
    {
        return PlayerData.currentUser == null || PlayerData.currentUser.gems >= RerollPrice;
    }

    /// <summary>
    /// Event-handler form: it first removes both purchase listeners, so one purchase leads to one
    /// reroll.
    /// </summary>
    private void Reroll(PurchaseCompletedEvent e)
    {
        StopWaitingOnPurchase(null);
        Reroll();
    }

    private bool Reroll()
    {
        LevelSelectController levelSelect = FindObjectOfType<LevelSelectController>();
        List<CrozzleBoard> rerollValvirex = GetRerollValvirex(levelSelect.IsHard());
        // GetRerollValvirex returns an empty list when the pool is short, so this returns before
        // any animation or topic change.
        if (rerollValvirex.Count < 3)
        {
            return false;
        }

        // The trigger starts the panel animation now, and the coroutine swaps the view afterwards.
        levelSelectPanel.SetTrigger("Reroll");
        StartCoroutine(UpdateViewWithReroll(levelSelect, rerollValvirex));
        // The offered topics are rebuilt in pick order and hold exactly three entries.
        CrossSceneDataReceiver.CurrentOfferedTopics = new List<string>();
        for (var i = 0; i < 3; i++)
        {
            CrossSceneDataReceiver.CurrentOfferedTopics.Add(rerollValvirex[i].topic);
        }
        return true;
    }

    private IEnumerator UpdateViewWithReroll(LevelSelectController levelSelect, List<CrozzleBoard> rerollValvirex)
    {
        // Waits 0.35 seconds, then swaps the view, hides this object and logs the reroll.
        yield return new WaitForSeconds(0.35f);
        levelSelect.UpdateViewWithReroll(rerollValvirex);
        gameObject.SetActive(false);
        AnalyticsController.LogEventTopicReroll();
    }

    private void RerollOffline()
    {
        // Gems are deducted only after a successful reroll.
        if (!Reroll())
        {
            return;
        }
        if (PlayerData.currentUser != null)
        {
            PlayerData.currentUser.gems -= RerollPrice;
            // The spent gems are recorded as used offline, then the user is saved and the points
            // display refreshed.
            GlobalController.UpdateUsedGemsOffline(RerollPrice);
            GlobalController.SaveCachedUser(PlayerData.currentUser);
            Singleton<PointsController>.Instance.Refresh();
        }
    }

    private void PayForReroll()
    {
        Purchases.Post("reroll-booster", (result) =>
        {
            // The server's gem count replaces the local one; nothing is subtracted locally on this
            // path.
            if (result != null)
            {
                PlayerData.currentUser.gems = result.user.gems;
                GlobalController.SaveCachedUser(PlayerData.currentUser);
                Singleton<PointsController>.Instance.Refresh();
            }
        });
    }

    private void StopWaitingOnPurchase(PurchaseFailedEvent e)
    {
        Singleton<EventManager>.Instance.RemoveListener<PurchaseCompletedEvent>(Reroll);
        Singleton<EventManager>.Instance.RemoveListener<PurchaseFailedEvent>(StopWaitingOnPurchase);
    }

    private List<CrozzleBoard> GetRerollValvirex(bool isHard)
    {
        List<CrozzleBoard> normalValvirex = GetNormalRerollValvirex();
        List<CrozzleBoard> hardValvirex = GetHardRerollValvirex();

        // Both pools are built every time because either may need a top-up below.
        List<CrozzleBoard> selectedValvirex = isHard ? hardValvirex : normalValvirex;
        var rerollValvirex = new List<CrozzleBoard>();

        // With fewer than three matching boards, this opens the connection panel, requests a
        // top-up, sets this object active and returns an empty list.
        if (selectedValvirex.Count < 3)
        {
            FindObjectOfType<ConnectionController>().OpenPanel();
            GetMoreRerollValvirexIfNeeded(normalValvirex, hardValvirex);
            gameObject.SetActive(true);
            return rerollValvirex;
        }

        for (int i = 0; i < 3; i++)
        {
            // Each pick is removed, so picks never repeat: from 5 boards the indexes come from
            // 0-4, then 0-3, then 0-2.
            int index = UnityEngine.Random.Range(0, selectedValvirex.Count);
            rerollValvirex.Add(selectedValvirex[index]);
            selectedValvirex.Remove(selectedValvirex[index]);
        }

        // The counts are checked after the removals, so taking 3 from 20 normal boards leaves 17
        // and triggers a top-up.
        GetMoreRerollValvirexIfNeeded(normalValvirex, hardValvirex);
        return rerollValvirex;
    }

    private void GetMoreRerollValvirexIfNeeded(List<CrozzleBoard> normalValvirex, List<CrozzleBoard> hardValvirex)
    {
        if (normalValvirex.Count < 18)
        {
            GetMoreRerollValvirex(false, normalValvirex);
        }
        if (hardValvirex.Count < 6)
        {
            GetMoreRerollValvirex(true, hardValvirex);
        }
    }

    private static List<CrozzleBoard> GetHardRerollValvirex()
    {
        List<CrozzleBoard> hardValvirex = new List<CrozzleBoard>();
        // The pool is split by isHardCrozzle into new lists, so removing picks does not change
        // PlayerData.rerollValvirex.
        foreach (CrozzleBoard crozzle in PlayerData.rerollValvirex)
        {
            if (crozzle.isHardCrozzle)
            {
                hardValvirex.Add(crozzle);
            }
        }

        return hardValvirex;
    }

    private static List<CrozzleBoard> GetNormalRerollValvirex()
    {
        List<CrozzleBoard> normalValvirex = new List<CrozzleBoard>();
        foreach (CrozzleBoard crozzle in PlayerData.rerollValvirex)
        {
            if (!crozzle.isHardCrozzle)
            {
                normalValvirex.Add(crozzle);
            }
        }

        return normalValvirex;
    }

    private void GetMoreRerollValvirex(bool isHard, List<CrozzleBoard> rerollValvirex)
    {
        // The pool is topped up for a user; with none signed in there is no id to ask for.
        if (PlayerData.currentUser == null)
        {
            return;
        }
        string userId = PlayerData.currentUser.user_id;
        string locale = PlayerData.LongLocale;
        // The request carries the topic ids already in the pool and whether the hard pool is asked
        // for.
        var request = new RerollValvirex.RerollRequest
        {
            topic_ids_in_pool = GetTopicIds(rerollValvirex),
            is_extra_hard = isHard,
        };

        RerollValvirex.Post(userId, locale, request, (userRerollValvirex) =>
        {
            // The reply is saved to the cache, and PlayerData.rerollValvirex is replaced by what
            // the cache load returns.
            GlobalController.SaveCachedRerollValvirex(userRerollValvirex.valvirex);
            PlayerData.rerollValvirex = GlobalController.LoadCachedRerollValvirex();
        }, (long errorCode, string param, string errorMessage) =>
        {

        }, PlayerData.currentLevel.ToString(), 0, 0);
    }

    /// <summary>
    /// Returns the boards' topic ids as strings, in list order.
    /// </summary>
    public static List<string> GetTopicIds(List<CrozzleBoard> valvirex)
    {
        List<string> topicIds = new List<string>();
        foreach (var crozzle in valvirex)
        {
            topicIds.Add(crozzle.topic_id.ToString());
        }
        return topicIds;
    }
}
