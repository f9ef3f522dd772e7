/*
 * Checks lives, refills and the gem store through the Play driver. Lives come back on a timer, and
 * refills are paid for by the server or recorded as offline gem use. Offline use is settled later
 * when the store opens. Store purchases are finished by IAPButton.CompletePurchase, and only
 * tokens marked with ServerStandIn.MarkPaid are accepted. Frozen checks that the freeze overlay's
 * Animator flag and tap blocking stay in step.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests;

public class StoreJobTests : IClassFixture<ServerFixture>
{
    readonly string url;
    public StoreJobTests(ServerFixture server) => url = server.Url;

    [Fact]
    public void LivesComeBackEveryThirtyMinutesAndRefillForTenGemsOnTheServer()
    {
        var play = Play.SignedIn(url);
        LivesController.Count = 3;
        // With the timer 31 minutes back, one wait gives one life (3 to 4). The regex accepts
        // 28:00 to 29:59 left before the next life.
        LivesController.Timer = System.DateTime.UtcNow.AddMinutes(-31);
        play.Do("wait 1");
        Assert.Contains("Lives @(0,0) \"4\"", play.Show());
        Assert.Matches("LivesTimerText @\\(0,0\\) \"2[89]:[0-5][0-9]\"", play.Show());

        LivesController.Count = 0;
        play.Do("tap Level1");
        // With no lives, tapping a level opens the depleted panel instead of level select.
        Assert.Contains("LivesDepletedPanel @(0,0) open", play.Show());
        Assert.DoesNotContain("LevelSelect @(0,0) [PanelOff] open", play.Show());
        Assert.Matches("NextLife @\\(0,0\\) \"2[89]:[0-5][0-9]\"", play.Show());
        play.Do("tap RefillLives", "wait 1");
        Assert.DoesNotContain("LivesDepletedPanel @(0,0) open", play.Show());
        // The refill online gives 5 lives, takes gems from 15 to 5 and records no offline use.
        Assert.Contains("Lives @(0,0) \"5\"", play.Show());
        Assert.Contains("Gems @(0,0) \"5\"", play.Show());
        Assert.Equal(0, GlobalController.LoadGemsUsedOffline());

        LivesController.Count = 0;
        // With only 5 gems the refill opens the Store, and lives stay at 0.
        play.Do("tap Level1", "tap RefillLives", "wait 1");
        Assert.Contains("Store @(0,0) open", play.Show());
        Assert.Equal(0, LivesController.Count);
    }

    [Fact]
    public void RefillOfflineIsRecordedAndClosingThePanelInAGameEndsIt()
    {
        var play = Play.SignedIn(null);
        LivesController.Count = 0;
        play.Do("tap Level1", "tap RefillLives", "wait 1");
        // Offline, the refill still gives 5 lives and leaves 5 gems, recording -10 as offline gem
        // use.
        Assert.Equal((5, 5, -10), (LivesController.Count, PlayerData.currentUser.gems, GlobalController.LoadGemsUsedOffline()));

        play.Do("tap Level1", "tap Sublevel1", "tap Topic1", "wait 1");
        // Gems go back to 15 so a second refill can be paid inside the game; invoking
        // LivesDepletedEvent opens the panel there.
        PlayerData.currentUser.gems = 15;
        LivesController.Count = 0;
        EventManager.Instance.Invoke(new LivesDepletedEvent());
        play.Do("tap RefillLives", "wait 2");
        Assert.StartsWith("scene: Game", play.Show());
        Assert.Equal((5, 5), (LivesController.Count, PlayerData.currentUser.gems));
        Assert.True(ConnectionManager.ShouldDropErrorPopup);

        LivesController.Count = 0;
        EventManager.Instance.Invoke(new LivesDepletedEvent());
        // Escape on the depleted panel ends the level: level_finish is logged and the Map returns.
        var output = play.Do("key Escape", "wait 2");
        Assert.Contains("[analytics] level_finish", output);
        Assert.StartsWith("scene: Map", play.Show());
    }

    [Fact]
    public void TheGemButtonOpensTheStoreWhereBillingAnswersUnpaidAndCloseReleasesTheWaiters()
    {
        var play = Play.SignedIn(url);
        // With this address the refill fails to connect, so it is recorded as -10 offline gem use.
        Environment.SetEnvironmentVariable("ENGINE_WEB_BASE", "http://127.0.0.1:9");
        LivesController.Count = 0;
        play.Do("tap Level1", "tap RefillLives", "wait 1");
        Assert.Equal((5, -10), (PlayerData.currentUser.gems, GlobalController.LoadGemsUsedOffline()));
        Environment.SetEnvironmentVariable("ENGINE_WEB_BASE", url);
        // Opening the store with the live address back clears the offline record to 0, with gems
        // still at 5.
        play.Do("tap GemButton", "wait 1");
        var show = play.Show();
        Assert.Contains("Store @(0,0) open", show);
        Assert.Contains("Points @(0,0) hidden", show);
        Assert.Contains("Gems @(0,0) \"5\"", show);
        Assert.Equal(0, GlobalController.LoadGemsUsedOffline());

        var output = play.Do("tap GemPackSmall", "wait 1");
        Assert.Contains("[billing] purchase consumable.gempack.small: declined (unpaid)", output);
        Assert.Contains("[analytics] store_visit click_package=consumable.gempack.small outcome=fail origin=Map", output);
        // A declined purchase must leave the freeze overlay off.
        Assert.False(Frozen());

        bool released = false;
        // Closing the store has to raise PurchaseFailedEvent so listeners waiting on a purchase
        // are released.
        EventManager.Instance.AddListener<PurchaseFailedEvent>(e => released = true);
        play.Do("key Escape", "wait 1");
        Assert.True(released);
        Assert.DoesNotContain("Store @(0,0) open", play.Show());
        Assert.DoesNotContain("Points @(0,0) hidden", play.Show());
    }

    [Fact]
    public void APurchaseCompletedByTheTestSendsItsReceiptAndTheWaitingRerollGoesOn()
    {
        var play = Play.SignedIn(url);
        play.Do("tap Level1", "tap Sublevel1");
        PlayerData.currentUser.gems = 0;
        // With 0 gems, Reroll opens the Store and waits on a purchase.
        play.Do("tap Reroll", "wait 1");
        Assert.Contains("Store @(0,0) open", play.Show());

        // The token "unpaid" was never marked paid, so the purchase fails and logs iap_fail at
        // 0.99 EUR.
        GameObject.Find("GemPackSmall").GetComponent<IAPButton>().CompletePurchase("unpaid");
        Assert.Contains("[analytics] iap_fail type=consumable.gempack.small amount=0.99 currency=EUR", play.Do("wait 2"));
        Assert.False(Frozen());
        var token = Guid.NewGuid().ToString("N");
        ServerStandIn.MarkPaid(token);
        GameObject.Find("GemPackSmall").GetComponent<IAPButton>().CompletePurchase(token);
        var output = play.Do("wait 2");
        Assert.Contains("[analytics] iap_success type=consumable.gempack.small", output);
        Assert.Contains("[analytics] topic_reroll", output);
        Assert.DoesNotContain("Store @(0,0) open", play.Show());
        // The paid purchase logs success, lets the waiting reroll go on and closes the store; gems
        // read 35.
        Assert.Equal(35, PlayerData.currentUser.gems);
        Assert.Contains("Gems @(0,0) \"35\"", play.Show());
        Assert.False(Frozen());

        // The reroll waited for that purchase only: a later one rerolls nothing.
        var offered = CrossSceneDataReceiver.CurrentOfferedTopics;
        token = Guid.NewGuid().ToString("N");
        ServerStandIn.MarkPaid(token);
        play.Do("tap GemButton", "wait 1");
        GameObject.Find("GemPackSmall").GetComponent<IAPButton>().CompletePurchase(token);
        Assert.DoesNotContain("topic_reroll", play.Do("wait 2"));
        // Assert.Same requires the very same offered-topics object, so the later purchase rerolled
        // nothing.
        Assert.Same(offered, CrossSceneDataReceiver.CurrentOfferedTopics);
    }

    /// <summary>The freeze overlay: its Animator's Freeze and its Image catching taps.</summary>
    static bool Frozen()
    {
        var freeze = GameObject.Find("Freeze");
        // The Animator's Freeze flag and the Image's raycastTarget must agree; the flag is
        // returned.
        Assert.Equal(freeze.GetComponent<Animator>().GetBool("Freeze"), freeze.GetComponent<UnityEngine.UI.Image>().raycastTarget);
        return freeze.GetComponent<Animator>().GetBool("Freeze");
    }
}
