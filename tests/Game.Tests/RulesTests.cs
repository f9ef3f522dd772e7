/*
 * Unit tests of the game's rules, called directly without driving a scene. Tests that need the
 * engine call Engine.Start first, sometimes adding a component such as EventManager or
 * NoResourceLoader in its setup callback. They cover level ids, event dispatch, the offline gem
 * and shard counters, merging of the cached board lists, and the lives count.
 */
using System.Collections.Generic;
using Xunit;

namespace Game.Tests;

public class LevelIDTests
{
    [Fact]
    public void ParsesPaddedAndPlainIdsAndFormatsThem()
    {
        var id = new LevelID("01-02-03");
        // Fields parse as integers, and "1-2" gives a two-part id that prints with zero padding.
        Assert.Equal((1, 2, 3), (id.map, id.level, id.sublevel));
        Assert.Equal("01-02", new LevelID("1-2").ToString());
        Assert.Equal("01-02", id.ToStringWithoutSub());
        // A null string gives 0-0-0, but a single part such as "7" throws.
        Assert.Equal(new LevelID(0, 0, 0), new LevelID((string)null));
        Assert.ThrowsAny<System.Exception>(() => new LevelID("7"));
    }

    [Fact]
    public void OrdersByMapThenLevelThenSublevel()
    {
        // The map decides first, so 01-03-03 comes before 02-01-01. An id is neither less than nor
        // greater than itself.
        Assert.True(new LevelID(1, 3, 3) < new LevelID(2, 1, 1));
        Assert.True(new LevelID(1, 2, 1) > new LevelID(1, 1, 3));
        Assert.True(new LevelID(1, 1, 2) > new LevelID(1, 1, 1));
        Assert.False(new LevelID(1, 1, 1) < new LevelID(1, 1, 1));
        Assert.False(new LevelID(1, 1, 1) > new LevelID(1, 1, 1));
    }

    [Fact]
    public void AddRollsSublevelsOverIntoTheNextLevelInPlace()
    {
        var id = new LevelID(1, 1, 1);
        // Add changes the id in place and returns the same instance. Sublevels wrap at three:
        // sublevel 1 + 4 = 5 becomes the next level's sublevel 2, that is, 1-2-2.
        Assert.Same(id, id.Add(4));
        Assert.Equal(new LevelID(1, 2, 2), id);
        // Adding one to sublevel 3 moves to sublevel 1 of the next level, so 1-4-3 becomes 1-5-1.
        Assert.Equal(new LevelID(1, 5, 1), new LevelID(1, 4, 3).AddOne());
        Assert.Equal(new LevelID(1, 1, 1), new LevelID(1, 1, 1).Add(0));
    }
}

public class EventManagerTests
{
    class Ping : EventBase { }
    /// <summary>
    /// A subclass of Ping, used to show that listeners are matched by exact runtime type, not by
    /// base type.
    /// </summary>
    class LoudPing : Ping { }

    [Fact]
    public void DispatchesByRuntimeTypeAndToleratesRemovalWhileDispatching()
    {
        Engine.Start(() => Engine.Add<EventManager>("EventManager"));
        var events = EventManager.Instance;
        var calls = new List<string>();
        EventManager.EventDelegate<Ping> first = null;
        // The listener removes itself during its own dispatch. Dispatch must tolerate that without
        // skipping "second" or throwing.
        first = e => { calls.Add("first"); events.RemoveListener(first); };
        events.AddListener(first);
        events.AddListener<Ping>(e => calls.Add("second"));

        events.Invoke(new Ping());
        events.Invoke(new Ping());
        events.Invoke(new LoudPing());

        // Trace: the first Ping runs "first" then "second", and "first" then removes itself. The
        // second Ping runs only "second". LoudPing has no listeners of its own, so it adds
        // nothing.
        Assert.Equal(new[] { "first", "second", "second" }, calls);
        // Removing a listener for a type that has never been registered throws instead of being
        // ignored.
        Assert.Throws<KeyNotFoundException>(() => events.RemoveListener<LoudPing>(e => { }));
    }
}

public class OfflineCountersTests
{
    [Fact]
    public void GemsAreASignedDeltaAndTenShardsMakeAGem()
    {
        Engine.Start(() => { });
        // Spending 3 gems offline records −3, because spends count down.
        PlayerData.currentUser = new Valvirex.API.Users.User { gems = 4, shards = 7 };

        GlobalController.UpdateUsedGemsOffline(3);
        Assert.Equal(-3, GlobalController.LoadGemsUsedOffline());

        GlobalController.UpdateShardsOffline(7);
        GlobalController.UpdateShardsOffline(15);
        // Shards are gathered in tens. The two gems they make raise the delta from −3 to −1, and 2
        // shards are left over.
        Assert.Equal(2, GlobalController.LoadShardsOffline());
        Assert.Equal(-1, GlobalController.LoadGemsUsedOffline());

        PlayerData.currentUser.shards = 22;
        GlobalController.UpdateShardsOffline(1);
        // With 22 shards on the user, this call leaves 2 shards and raises gems from 4 to 6.
        Assert.Equal((2, 6), (PlayerData.currentUser.shards, PlayerData.currentUser.gems));
    }
}

public class PuzzleCacheTests
{
    static CrozzleBoard Board(long id, string level, string topic = "t") =>
        new CrozzleBoard { crozzle_id = id, level_id = level, topic = topic };

    [Fact]
    public void CachedBoardsAreReplacedByLevelButPlayedBoardsKeepTheFirst()
    {
        Engine.Start(() => { });
        GlobalController.SaveCached(new List<CrozzleBoard> { Board(1, "01-01-01"), Board(2, "01-01-02") });
        // Caching board 3 for level 01-01-01 replaces board 1. The replacement goes to the end,
        // giving 2 then 3.
        var cached = GlobalController.SaveCached(new List<CrozzleBoard> { Board(3, "01-01-01") });
        Assert.Equal(new long[] { 2, 3 }, cached.ConvertAll(b => b.crozzle_id));

        GlobalController.SaveCachedPlayedCrozzle(new List<CrozzleBoard> { Board(1, "01-01-01") });
        // The played list keeps its first board for a level, so board 3 is ignored and board 4 is
        // added.
        var played = GlobalController.SaveCachedPlayedCrozzle(new List<CrozzleBoard> { Board(3, "01-01-01"), Board(4, "01-01-02") });
        Assert.Equal(new long[] { 1, 4 }, played.ConvertAll(b => b.crozzle_id));
    }

    [Fact]
    public void RerollPoolDropsBoardsAlreadyInItAndPlayedBoardsLeaveTheUnplayedQueue()
    {
        var bundled = UnityEngine.ScriptableObject.CreateInstance<RerollValvirexData>();
        bundled.valvirex.Add(Board(7, "01-01-01"));
        // The loader's bundled en_GB reroll data seeds the pool when nothing is cached, which
        // yields board 7.
        Engine.Start(() => Engine.Add<NoResourceLoader>("NoResourceLoader").RerollValvirex =
            new Dictionary<string, RerollValvirexData> { ["en_GB"] = bundled });
        Assert.Equal(new long[] { 7 }, GlobalController.LoadCachedRerollValvirex().ConvertAll(b => b.crozzle_id));
        GlobalController.SaveCachedRerollValvirex(new List<CrozzleBoard> { Board(1, "01-01-01") });
        var incoming = new List<CrozzleBoard> { Board(1, "01-01-01"), Board(2, "01-01-01") };
        GlobalController.SaveCachedRerollValvirex(incoming);
        // Boards already in the pool are removed from the caller's list itself, so only board 2
        // remains in it.
        Assert.Single(incoming);
        Assert.Equal(new long[] { 7, 1, 2 }, GlobalController.LoadCachedRerollValvirex().ConvertAll(b => b.crozzle_id));
        // Removal matches by crozzle id alone; the "x" level id plays no part.
        GlobalController.RemoveFromCachedRerollValvirex(Board(1, "x"));
        Assert.Equal(new long[] { 7, 2 }, GlobalController.LoadCachedRerollValvirex().ConvertAll(b => b.crozzle_id));

        PlayerData.valvirex = new List<CrozzleBoard> { Board(5, "01-01-01"), Board(6, "01-01-02") };
        GlobalController.SaveUnplayedValvirex(PlayerData.valvirex);
        // Marking is by level. Board 9 at 01-01-01 moves board 5 of that level from the unplayed
        // queue into the played list.
        GlobalController.MarkCrozzleAsPlayed(new List<CrozzleBoard> { Board(9, "01-01-01") });
        Assert.Equal(new long[] { 6 }, GlobalController.LoadUnplayed().ConvertAll(b => b.crozzle_id));
        Assert.Equal(new long[] { 5 }, GlobalController.LoadCachedPlayedValvirex().ConvertAll(b => b.crozzle_id));
    }
}

public class LivesControllerTests
{
    [Fact]
    public void CountIsClampedAndALongAbsenceRefillsToFiveOnly()
    {
        Engine.Start(() => Engine.Add<EventManager>("EventManager"));
        int announced = -1;
        EventManager.Instance.AddListener<LivesCountChangedEvent>(e => announced = e.CurrentLivesCount);

        LivesController.Count = 9;
        // The count is clamped to 0–5. The change event reports the clamped value, so 0 is
        // announced for −2.
        Assert.Equal(5, LivesController.Count);
        LivesController.Count = -2;
        Assert.Equal((0, 0), (LivesController.Count, announced));

        // Ten hours without play refill the lives, but only up to five.
        LivesController.Timer = System.DateTime.UtcNow.AddHours(-10);
        LivesController.RegenerateLives();
        Assert.Equal(5, LivesController.Count);
    }
}
