/*
 * End-to-end tests of the puzzle scene, driven through Play by typed commands such as "tap",
 * "key", "drag" and "wait". They check the scene dump from Show(), the printed
 * "[analytics]"/"[ads]" lines that Do returns, and static player state such as PlayerData,
 * LivesController and GlobalController's offline stores. Every test begins with StartLevel1, which
 * sets the engine's environment variables before a Play is built and then taps through to the
 * first topic. Online tests pass the fixture's server address, and offline ones pass null.
 * Progress reads the server's record of a user so a test can compare it with the client's state.
 */
using UnityEngine;
using Valvirex.API;
using Xunit;

namespace Game.Tests;

public class GameJobTests : IClassFixture<ServerFixture>
{
    /// <summary>
    /// Address of the ServerFixture that xUnit shares across this class. Passing it to Play plays
    /// online, and passing null plays without the server.
    /// </summary>
    readonly string url;
    public GameJobTests(ServerFixture server) => url = server.Url;

    /// <summary>Signs in and starts the first topic of level 1 (the body crossword, 3 pieces, 7 moves).</summary>
    static Play StartLevel1(string web)
    {
        // Set before the Play is constructed, because its constructor starts the engine, which
        // must see these variables.
        Environment.SetEnvironmentVariable("ENGINE_SEED", "1");
        // A fresh device id per test means each test signs in as a new user. That is what lets the
        // Assert.Single checks on server progress see only this test's games.
        Environment.SetEnvironmentVariable("ENGINE_DEVICE_ID", Guid.NewGuid().ToString("N"));
        var play = new Play(web);
        play.Do("tap Login", "wait 1", "tap Level1", "tap Sublevel1", "tap Topic1", "wait 1");
        return play;
    }

    /// <summary>Drops the K piece on the M tile of another piece.</summary>
    static void InvalidMove(Play play)
    {
        // Single throws unless exactly one K tile exists, so a changed board layout fails here
        // instead of later with a confusing count.
        var k = Board.Tiles.Single(t => t.Letter == "K");
        var m = Board.Tiles.Single(t => t.Letter == "M");
        // Per the summary, K and M belong to different pieces. The first test shows this drop
        // costs one move (7 to 6) and leaves 3 pieces that do not overlap.
        play.Do(Board.DragCommand(k, m.transform.position), "wait 1");
    }

    static UserProgress Progress(string user)
    {
        // Returns a value only if UserProgress.Get invokes its success callback before returning.
        // The failure callback fails the test instead.
        UserProgress progress = null;
        UserProgress.Get(user, "en_GB", p => progress = p, (c, p, m) => Assert.Fail("no progress"));
        return progress;
    }

    [Fact]
    public void PiecesSpreadMergeBesideTheirNeighbourAndCostAMoveWhenDroppedOnAnother()
    {
        // Offline start, because none of this test's asserts need the server. The board starts
        // with 7 moves, 15 gems and 3 separate pieces.
        var play = StartLevel1(null);
        var show = play.Show();
        Assert.Contains("Topic @(0,0) \"BODY\"", show);
        Assert.Contains("MovesLeftText @(0,0) \"7\"", show);
        Assert.Contains("Gems @(0,0) \"15\"", show);
        Assert.Equal(3, Board.Pieces);
        Assert.False(Board.Overlapping());

        InvalidMove(play);
        Assert.Contains("MovesLeftText @(0,0) \"6\"", play.Show());
        Assert.Equal(3, Board.Pieces);
        Assert.False(Board.Overlapping());

        var k = Board.Tiles.Single(t => t.Letter == "K");
        // Takes the N that shares K's piece, so the drag below moves K's whole piece.
        var n = Board.Tiles.Single(t => t.Letter == "N" && t.TileGroup == k.TileGroup);
        // Picks the E with the largest original x, that is, the rightmost E in the solved layout.
        var lastE = Board.Tiles.Where(t => t.Letter == "E").OrderBy(t => t.OriginalPosition.x).Last();
        // Drops one unit left of that E, beside it rather than onto another piece. The hint text
        // appears, but the moves counter stays at 6, so such a drop is free.
        play.Do(Board.DragCommand(n, lastE.transform.position + Vector3.left), "wait 1");
        Assert.Contains("CrozzyText @(0,0) \"Right letter, wrong place!\"", play.Show());
        Assert.Contains("MovesLeftText @(0,0) \"6\"", play.Show());

        // Merging two pieces that neighbour each other in the solution cuts 3 pieces to 2. Their
        // current offset must then equal their original offset.
        var (t1, t2) = Board.Neighbours();
        Board.PutBeside(play, t1, t2);
        Assert.Equal(2, Board.Pieces);
        Assert.Equal(t1.OriginalPosition - t2.OriginalPosition, t1.transform.position - t2.transform.position);
    }

    [Fact]
    public void TheLastMergeWinsAndContinueSendsTheStarsAndShards()
    {
        var play = StartLevel1(url);
        var user = PlayerData.currentUser.user_id;
        Board.Solve(play);
        // The six-second wait lets the win sequence finish before the WinPanel is checked.
        play.Do("wait 6");
        Assert.Contains("WinPanel @(0,0) open", play.Show());
        // Counts how many of Shard1..Shard5 the win panel shows. The range 3–5 is all the test
        // pins down.
        int shards = Enumerable.Range(1, 5).Count(i => play.Show().Contains($"Shard{i} @"));
        Assert.InRange(shards, 3, 5);

        // Worked numbers for the assert below: starting from 8, with for example 4 shards won, the
        // user reaches 12. Ten of those become one gem (15 to 16), leaving 2, which is shards − 2.
        PlayerData.currentUser.shards = 8;
        var output = play.Do("tap Continue", "wait 2");
        // Both values are read right after Continue, so the shard-to-gem conversion has already
        // happened on the client.
        Assert.Equal((shards - 2, 16), (PlayerData.currentUser.shards, PlayerData.currentUser.gems));
        Assert.Contains("[analytics] level_finish", output);
        Assert.Contains("outcome=pass", output);
        var show = play.Show();
        Assert.StartsWith("scene: Map", show);
        // After Continue the map shows a gold first star, a lit sublevel star and an enabled
        // Sublevel2 button.
        Assert.Contains("Star1 @(-2,-7) [StarGold]", show);
        Assert.Contains("SublevelStar1 @(0,0) [StarOn]", show);
        Assert.Contains("Sublevel2 @(0,0) [ButtonOn] button", show);

        var progress = Progress(user);
        var game = Assert.Single(progress.games);
        // The server holds exactly one game, with level "01-01-01" and stars "2". The offline
        // queue is empty because this game was sent online.
        Assert.Equal(("01-01-01", "2"), (game.level_id, game.stars));
        Assert.Equal(shards, progress.user.shards);
        Assert.Equal(0, GlobalController.LoadPlayedOnOfflineMode().Count);
    }

    [Fact]
    public void TheMagnetMergesAPairForAGemButNotAfterTheFinalMergeOrWithoutGems()
    {
        var play = StartLevel1(url);
        // The Magnet costs one gem (15 to 14), merges one pair (3 to 2 pieces) and logs the piece
        // count before use.
        var output = play.Do("tap Magnet", "wait 1");
        Assert.Contains("[analytics] booster_used booster=magnet pieces_left_before=3", output);
        Assert.Equal(2, Board.Pieces);
        Assert.Equal(14, PlayerData.currentUser.gems);

        PlayerData.currentUser.gems = 0;
        // With no gems, the Magnet opens the Store and merges nothing.
        play.Do("tap Magnet", "wait 1");
        Assert.Contains("Store @(0,0) open", play.Show());
        Assert.Equal(2, Board.Pieces);
        play.Do("tap StoreClose", "wait 1");

        PlayerData.currentUser.gems = 5;
        Board.Solve(play);
        // Once the board is solved, the Magnet neither logs a booster use nor spends any of the 5
        // gems.
        output = play.Do("tap Magnet", "wait 1");
        Assert.DoesNotContain("booster_used", output);
        Assert.Equal(5, PlayerData.currentUser.gems);
    }

    [Fact]
    public void OutOfMovesOffersMovesForGemsOrAVideoAndNoThanksLoses()
    {
        var play = StartLevel1(url);
        // Seven invalid moves use all 7 moves, which opens the buy-moves offer.
        for (int i = 0; i < 7; i++) InvalidMove(play);
        Assert.Contains("BuyMovesPanel @(0,0) open", play.Show());
        // Buying gives 2 moves for 2 gems (15 to 13) and closes the panel.
        play.Do("tap BuyMoves", "wait 2");
        Assert.Contains("MovesLeftText @(0,0) \"2\"", play.Show());
        Assert.DoesNotContain("BuyMovesPanel @(0,0) open", play.Show());
        Assert.Equal(13, PlayerData.currentUser.gems);

        InvalidMove(play);
        InvalidMove(play);
        // The log reports that no reward video was loaded. Even so, the counter shows 2 moves
        // again and the WatchVideo option is gone.
        var output = play.Do("tap WatchVideo", "wait 3");
        Assert.Contains("[ads] reward video loaded: no", output);
        Assert.Contains("MovesLeftText @(0,0) \"2\"", play.Show());
        Assert.DoesNotContain("WatchVideo", play.Show());

        InvalidMove(play);
        InvalidMove(play);
        // Declining opens the loss panel and leaves 4 lives. Escape then returns to the map.
        play.Do("tap NoThanks", "wait 1");
        Assert.Contains("LossPanel @(0,0) open", play.Show());
        Assert.Equal(4, LivesController.Count);
        play.Do("key Escape", "wait 2");
        Assert.StartsWith("scene: Map", play.Show());
    }

    [Fact]
    public void ALostGameCostsALifeAndItsResultIsSentWithScoreZero()
    {
        var play = StartLevel1(url);
        var user = PlayerData.currentUser.user_id;
        for (int i = 0; i < 7; i++) InvalidMove(play);
        // The loss is sent to the server with score "0". Retry reloads the scene with a full 7
        // moves.
        play.Do("tap NoThanks", "wait 1", "tap Retry", "wait 2");
        Assert.StartsWith("scene: Game", play.Show());
        Assert.Contains("MovesLeftText @(0,0) \"7\"", play.Show());
        Assert.Equal("0", Assert.Single(Progress(user).games).score);

        // With one life left, the next loss and Retry hit the out-of-lives path instead of
        // restarting.
        LivesController.Count = 1;
        for (int i = 0; i < 7; i++) InvalidMove(play);
        var output = play.Do("tap NoThanks", "wait 1", "tap Retry", "wait 1");
        Assert.Contains("[analytics] out_of_lives", output);
        Assert.Contains("LivesDepletedPanel @(0,0) open", play.Show());

        // Closing the panel returns to the map, which shows 0 lives.
        play.Do("tap LivesDepletedClose", "wait 2");
        Assert.StartsWith("scene: Map", play.Show());
        Assert.Contains("Lives @(0,0) \"0\"", play.Show());
    }

    [Fact]
    public void BackTwiceWithinTwoAndAHalfSecondsLeavesForTheMapAtTheCostOfALife()
    {
        var play = StartLevel1(null);
        // The first Escape only shows the warning.
        play.Do("tap TutorialOk0", "key Escape");
        Assert.Contains("CrozzyText @(0,0) \"Press back again to leave. You will lose a life!\"", play.Show());
        // Three seconds exceed the 2.5-second window, so this Escape arms a new window instead of
        // leaving.
        play.Do("wait 3", "key Escape", "wait 1");
        Assert.StartsWith("scene: Game", play.Show());
        // This Escape falls within one second of the previous one, so it logs level_exit, loads
        // the map and costs a life (down to 4).
        var output = play.Do("key Escape", "wait 1");
        Assert.Contains("[analytics] level_exit", output);
        play.Do("wait 1");
        Assert.StartsWith("scene: Map", play.Show());
        Assert.Equal(4, LivesController.Count);
    }

    [Fact]
    public void GamesFinishedOfflineAndGemsAndShardsAreSentAtTheNextOnlineSignIn()
    {
        // Offline, the Magnet's gem and the won shards go into local counters. The finished game
        // is queued for the server.
        var play = StartLevel1(null);
        play.Do("tap Magnet", "wait 1");
        Board.Solve(play);
        play.Do("wait 6", "tap Continue", "wait 2");
        int shards = PlayerData.currentUser.shards;
        Assert.Single(GlobalController.LoadPlayedOnOfflineMode());
        // The gem counter is a signed delta, so the Magnet's spend is −1.
        Assert.Equal((-1, shards), (GlobalController.LoadGemsUsedOffline(), GlobalController.LoadShardsOffline()));

        // Replayed and lost offline, the board keeps its winning score in the cached progress.
        var won = Assert.Single(GlobalController.LoadCachedProgress().games).score;
        play.Do("tap Level1", "tap Sublevel1", "wait 1");
        for (int i = 0; i < 7; i++) InvalidMove(play);
        play.Do("tap NoThanks", "wait 1", "key Escape", "wait 2");
        Assert.Equal(2, GlobalController.LoadPlayedOnOfflineMode().Count);
        Assert.Equal(won, Assert.Single(GlobalController.LoadCachedProgress().games).score);

        // A new Play over the same DataDir signs in online with the stored offline data. It posts
        // the two queued games as one batch, then resets the queue and both counters.
        var online = new Play(url, play.DataDir);
        var output = online.Do("tap Login", "wait 1");
        Assert.Contains("games_multi", output);
        Assert.Empty(GlobalController.LoadPlayedOnOfflineMode());
        Assert.Equal((0, 0), (GlobalController.LoadGemsUsedOffline(), GlobalController.LoadShardsOffline()));
        var progress = Progress(PlayerData.currentUser.user_id);
        Assert.Equal("01-01-01", Assert.Single(progress.games).level_id);
        // The server ends with 14 gems, that is, 15 less the one spent offline, and the offline
        // shards.
        Assert.Equal((14, shards), (progress.user.gems, progress.user.shards));
        Assert.Contains("Gems @(0,0) \"14\"", online.Show());
    }

    [Fact]
    public void AskSharesAScreenshotOfTheBoardOnline()
    {
        var play = StartLevel1(url);
        var output = play.Do("tap Ask", "wait 1");
        Assert.Contains("SharePanel @(0,0) open", play.Show());
        // Ask prints the share text, logs success and writes screenshot.png under the device's
        // data directory.
        Assert.Contains("[share] text=", output);
        Assert.Contains("[analytics] share_screenshot_success", output);
        Assert.True(File.Exists(Path.Combine(play.DataDir, "screenshot.png")));
    }

    [Fact]
    public void TheTutorialOfTheCompletedGamesCountAndTheReviewAtLevelOneThreeOneOpen()
    {
        var play = StartLevel1(null);
        Assert.Contains("Tutorial0 @(0,0) open", play.Show());
        Assert.DoesNotContain("Tutorial1 @(0,0) open", play.Show());
        Assert.DoesNotContain("ReviewPanel @(0,0) open", play.Show());

        // Sets the level to 01-03-01, adds a finished game to progress and loads the board
        // directly instead of tapping through the map. That is enough for the second tutorial and
        // the review panel to open.
        CrossSceneDataReceiver.LevelID = new LevelID(1, 3, 1);
        PlayerData.progress.games.Add(new UserProgress.Game { stars = "2", level_id = "01-01-01" });
        Singleton<GlobalController>.Instance.LoadGame(CrossSceneDataReceiver.CurrentCrozzleBoard);
        play.Do("wait 1");
        Assert.DoesNotContain("Tutorial0 @(0,0) open", play.Show());
        Assert.Contains("Tutorial1 @(0,0) open", play.Show());
        Assert.Contains("ReviewPanel @(0,0) open", play.Show());
        var output = play.Do("tap Review");
        // Tapping Review prints no "[url]" line in this offline run.
        Assert.DoesNotContain("[url]", output);
    }
}
