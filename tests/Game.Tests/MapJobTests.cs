/*
 * Tests of the map scene. Most run against the shared server, and MapOfflineJobTests runs with no
 * server at all. Returning builds a user with a given set of won sublevels by signing in once,
 * posting games through Batches.Post, and signing in again on the same data directory, so the map
 * is drawn from server progress. The tests then check level and pointer placement, map scrolling,
 * an empty level, a loot box and the topic reroll, both online and offline.
 */
using Valvirex.API;
using Xunit;

namespace Game.Tests;

public class MapJobTests : IClassFixture<ServerFixture>
{
    readonly string url;
    public MapJobTests(ServerFixture server) => url = server.Url;

    /// <summary>Signs a new device in online, records won sublevels on the server, then signs in again.</summary>
    Play Returning(params string[] wonLevels)
    {
        // The first sign-in creates the user whose id the posted games carry.
        var first = Play.SignedIn(url);
        // Each won id becomes a game with score 2 on board "1001"; only the level id varies.
        var won = wonLevels.Select(l => new Games.GameRequest { crozzle_id = "1001", user_id = PlayerData.currentUser.user_id, score = 2, level_id = l }).ToList();
        // A failed post fails the test. Returning therefore never goes on to a map built without
        // these wins.
        Batches.Post(Batches.MakeList("", won), g => { }, (c, p, m) => Assert.Fail("games not recorded"));
        // Reusing DataDir makes the second sign-in the same device and user.
        var play = new Play(url, first.DataDir);
        play.Do("tap Login", "wait 1");
        return play;
    }

    /// <summary>
    /// The nine sublevels of map 01: levels 1–3, three sublevels each.
    /// </summary>
    static string[] Map1 => new[] { "01-01-01", "01-01-02", "01-01-03", "01-02-01", "01-02-02", "01-02-03", "01-03-01", "01-03-02", "01-03-03" };

    [Fact]
    public void ALatestMapWithThreeStarsEverywhereAddsTheNextMapWhereAWinReopensTheLevel()
    {
        // Winning all of map 01 plus 02-01-01 shows level 3 in gold and level 4 as current, with
        // the pointer on it. Level numbers carry on from map 01, so level 4 is map 02's first
        // level.
        var play = Returning(Map1.Append("02-01-01").ToArray());
        var show = play.Show();
        Assert.Contains("Level3 @(-2,-14) [LevelGoldHard]", show);
        Assert.Contains("Level4 @(-2,0) [LevelCurrent]", show);
        Assert.Contains("Level5 @(2,14) [LevelLocked]", show);
        Assert.Contains("PointerUI @(-2,0) [Pointer]", show);
        // The dragged level does not end exactly at the target y. A drag to −2 settles at −2.4,
        // −12 at −12.5, and 40 is held at 36.
        play.Do("drag Level4 -2 -2", "wait 3");
        Assert.Contains("Level4 @(-2,-2.4) [LevelCurrent]", play.Show());
        play.Do("drag Level4 -2 -12", "wait 1");
        Assert.Contains("Level4 @(-2,-12.5) [LevelCurrent]", play.Show());
        play.Do("drag Level4 -2 40", "wait 1");
        Assert.Contains("Level4 @(-2,36) [LevelCurrent]", play.Show());

        // Winning sublevel 2 of level 4 returns to the LevelSelect panel for level 4.
        play.Do("tap Level4", "tap Sublevel2", "tap Topic1", "wait 1");
        Board.Solve(play);
        play.Do("wait 6", "tap Continue", "wait 2");
        Assert.Contains("LevelSelect @(0,0) [PanelOff] open", play.Show());
        Assert.Contains("LevelNumber @(0,0) \"4\"", play.Show());

        // The level's last win opens no panel, and back on the map goes to Login at once.
        play.Do("tap Sublevel3", "tap Topic1", "wait 1");
        Board.Solve(play);
        play.Do("wait 6", "tap Continue", "wait 2", "key Escape", "wait 1");
        Assert.StartsWith("scene: Login", play.Show());
    }

    [Fact]
    public void ALevelWithNoPuzzlesOpensThePanelWhoseBackReloadsTheMap()
    {
        // Substring(2) keeps "-01-01" and similar, so each map 01 id gets a map 02 twin such as
        // "02-01-01". Eighteen wins make level 7 current.
        var play = Returning(Map1.Concat(Map1.Select(l => "02" + l.Substring(2))).ToArray());
        Assert.Contains("Level7 @(-2,0) [LevelCurrent]", play.Show());
        play.Do("tap Level7");
        // Level 7 has no boards, so the no-puzzle panel opens instead of LevelSelect.
        Assert.Contains("NoCrozzlePanel @(0,0) open", play.Show());
        Assert.DoesNotContain("LevelSelect @(0,0) [PanelOff] open", play.Show());
        play.Do("tap NoCrozzleBack", "wait 1");
        var show = play.Show();
        Assert.StartsWith("scene: Map", show);
        Assert.DoesNotContain("NoCrozzlePanel @(0,0) open", show);
        Assert.Contains("Level7 @(-2,0) [LevelCurrent]", show);
    }

    [Fact]
    public void AReachedLootBoxGivesThreeGemsOnceAndItsViewCloses()
    {
        // The first six ids complete levels 1 and 2, which makes the loot box glow at (3,−2.5).
        var play = Returning(Map1.Take(6).ToArray());
        Assert.Contains("LootBoxGlow @(3,-2.5) [Glow]", play.Show());
        var output = play.Do("tap LootBox1", "wait 1");
        Assert.Contains("[analytics] lootbox_opened lootbox_id=BOX-1-2-3 current_level_id=", output);
        Assert.Contains("LootBoxClose @(0,0) \"Close\" button", play.Show());
        Assert.DoesNotContain("LootBox1", play.Show());
        play.Do("tap LootBoxClose", "wait 1");
        // Opening the box adds three gems (15 to 18) and removes the box from the map.
        Assert.Contains("Gems @(0,0) \"18\"", play.Show());
        Assert.DoesNotContain("LootBoxClose", play.Show());

        // Signing in again on the same device still shows 18 gems and no box, so the reward is
        // given once.
        var again = new Play(url, play.DataDir);
        again.Do("tap Login", "wait 1");
        Assert.Contains("Gems @(0,0) \"18\"", again.Show());
        Assert.DoesNotContain("LootBox1", again.Show());
    }

    [Fact]
    public void RerollOnlineBuysTheBoosterOnTheServerAndOffersThreeOtherTopics()
    {
        var play = Returning();
        // Stripping every non-hard board from the reroll pool leaves nothing to offer.
        PlayerData.rerollValvirex = PlayerData.rerollValvirex.Where(b => b.isHardCrozzle).ToList();
        // With an empty pool, the reroll opens the ConnectionPanel, logs nothing and spends no
        // gem. It also leaves the pool holding non-hard boards of 21 distinct topics for the next
        // try.
        var output = play.Do("tap Level1", "tap Sublevel1", "tap Reroll", "wait 1");
        Assert.Contains("ConnectionPanel @(0,0) open", play.Show());
        Assert.DoesNotContain("topic_reroll", output);
        Assert.Contains("Gems @(0,0) \"15\"", play.Show());
        Assert.Equal(21, PlayerData.rerollValvirex.Where(b => !b.isHardCrozzle).Select(b => b.topic_id).Distinct().Count());

        // The retry logs topic_reroll and spends one gem. It offers three distinct non-hard
        // topics, shown in upper case, and hides the Reroll button.
        output = play.Do("tap ConnectionClose", "tap Reroll", "wait 1");
        Assert.Contains("[analytics] topic_reroll", output);
        Assert.Contains("Gems @(0,0) \"14\"", play.Show());
        var offered = CrossSceneDataReceiver.CurrentRerollValvirex;
        Assert.Equal(3, offered.Select(b => b.topic_id).Distinct().Count());
        Assert.All(offered, b => Assert.False(b.isHardCrozzle));
        Assert.All(offered, b => Assert.Contains($"\"{b.topic.ToUpper()}\"", play.Show()));
        Assert.DoesNotContain("Reroll @", play.Show());
        // Online, the spend goes to the server, so the offline gem delta stays 0.
        Assert.Equal(0, GlobalController.LoadGemsUsedOffline());
    }
}

public class MapOfflineJobTests
{
    /// <summary>
    /// Offline sign-in that stops on level 1's topic choice.
    /// </summary>
    static Play TopicsOfLevel1()
    {
        var play = new Play(null);
        play.Do("tap Login", "wait 1", "tap Level1", "tap Sublevel1");
        return play;
    }

    [Fact]
    public void RerollOfflineSpendsAGemThatIsRecordedForTheServer()
    {
        var play = TopicsOfLevel1();
        play.Do("tap Reroll", "wait 1");
        Assert.Contains("Gems @(0,0) \"14\"", play.Show());
        // Offline, the spent gem is recorded as a −1 delta for the next online sign-in.
        Assert.Equal(-1, GlobalController.LoadGemsUsedOffline());
        Assert.Contains("Topic1Text @(0,0) \"" + CrossSceneDataReceiver.CurrentRerollValvirex[0].topic.ToUpper(), play.Show());
    }

    [Fact]
    public void RerollShortOfGemsOpensTheStoreAndShortOfTopicsTheConnectionPanel()
    {
        var play = TopicsOfLevel1();
        PlayerData.currentUser.gems = 0;
        play.Do("tap Reroll", "wait 1");
        Assert.Contains("Store @(0,0) open", play.Show());
        // Without gems, the Store opens and no reroll set is chosen.
        Assert.Null(CrossSceneDataReceiver.CurrentRerollValvirex);

        play = TopicsOfLevel1();
        // Records the topic lines before the reroll, to show below that an empty pool leaves them
        // unchanged.
        var topics = play.Show().Split('\n').Where(l => l.StartsWith("Topic")).ToList();
        PlayerData.rerollValvirex = PlayerData.rerollValvirex.Where(b => b.isHardCrozzle).ToList();
        var output = play.Do("tap Reroll", "wait 1");
        Assert.Contains("ConnectionPanel @(0,0) open", play.Show());
        // Besides the same topics, the Reroll button stays, no gem is spent and no analytics line
        // is printed.
        Assert.Equal(topics, play.Show().Split('\n').Where(l => l.StartsWith("Topic")).ToList());
        Assert.Contains("Reroll @(0,0) \"Reroll\" button", play.Show());
        Assert.Contains("Gems @(0,0) \"15\"", play.Show());
        Assert.Equal(0, GlobalController.LoadGemsUsedOffline());
        Assert.DoesNotContain("topic_reroll", output);
    }
}
