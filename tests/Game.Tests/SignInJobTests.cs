using Valvirex.API;
using Xunit;

namespace Game.Tests;

public class SignInJobTests : IClassFixture<ServerFixture>
{
    readonly string url;
    public SignInJobTests(ServerFixture server) => url = server.Url;

    [Fact]
    public void StartShowsLoginAfterLaunchAnalyticsAndFacebook()
    {
        var play = new Play(null);
        Assert.StartsWith("scene: Login", play.Show());
        Assert.Contains("Login @(0,0) \"Login\" button", play.Show());
        Assert.Contains("[analytics] app_launch", play.Output);
        Assert.Contains("[facebook] init", play.Output);
        Assert.Contains("[facebook] activate app", play.Output);
    }

    [Fact]
    public void NewDeviceOnlineCreatesAUserAndAReturningDeviceSeesItsStars()
    {
        Environment.SetEnvironmentVariable("ENGINE_DEVICE_ID", Guid.NewGuid().ToString("N"));
        var play = new Play(url);
        play.Do("tap Login", "wait 1");
        var show = play.Show();
        Assert.StartsWith("scene: Map", show);
        Assert.Contains("Gems @(0,0) \"15\"", show);
        Assert.Contains("Level1 @(-2,9.5) [LevelCurrent]", show);
        Assert.Contains("Level2 @(2,12.5) [LevelLocked]", show);
        var user = PlayerData.currentUser.user_id;
        Assert.Contains($"[analytics] user id {user}", play.Output);
        foreach (var sub in new[] { "01-01-01", "01-01-02", "01-01-03" })
            Games.Post(new Games.GameRequest { crozzle_id = "1001", user_id = user, score = 3, level_id = sub }, g => { }, (c, p, m) => Assert.Fail("game not recorded"));

        var again = new Play(url, play.DataDir);
        again.Do("tap Login", "wait 1");
        show = again.Show();
        Assert.Equal(user, PlayerData.currentUser.user_id);
        Assert.DoesNotContain("POST /api/v1/users ", again.Output);
        Assert.Contains("Level1 @(-2,9.5) [LevelGold]", show);
        Assert.Contains("Star3 @(-2,8.5) [StarGold]", show);
        Assert.Contains("Level2 @(2,12.5) [LevelCurrent]", show);
        Environment.SetEnvironmentVariable("ENGINE_DEVICE_ID", null);
    }

    [Fact]
    public void OfflineSignInMakesALocalUserWithFifteenGemsAndTheBundledPuzzles()
    {
        var play = new Play(null);
        play.Do("tap Login", "wait 1");
        var show = play.Show();
        Assert.StartsWith("scene: Map", show);
        Assert.Contains("Gems @(0,0) \"15\"", show);
        Assert.Contains("Level1 @(-2,9.5) [LevelCurrent]", show);
        Assert.True(ServerAPI.Instance.isOffline);
        Assert.Equal(54, PlayerData.valvirex.Count);
    }
}

public class LevelSelectJobTests
{
    [Fact]
    public void ATopicOfTheCurrentLevelStartsItsPuzzleAndPoolsTheOtherTwo()
    {
        var play = new Play(null);
        play.Do("tap Login", "wait 1", "tap Level1");
        var show = play.Show();
        Assert.Contains("LevelSelect @(0,0) [PanelOff] open", show);
        Assert.Contains("Sublevel1 @(0,0) [ButtonOn] button", show);
        Assert.Contains("Sublevel2 @(0,0) [ButtonLocked] button off", show);

        play.Do("tap Sublevel1");
        var topics = PlayerData.valvirex.Where(b => b.level_id == "01-01-01").ToList();
        Assert.Contains($"Topic2Text @(0,0) \"{topics[1].topic.ToUpper()}\"", play.Show());

        play.Do("tap Topic2", "wait 1");
        Assert.StartsWith("scene: Game", play.Show());
        Assert.Equal(topics[1].crozzle_id, CrossSceneDataReceiver.CurrentCrozzleBoard.crozzle_id);
        Assert.Equal("01-01-01", CrossSceneDataReceiver.LevelID.ToString());
        var pool = GlobalController.LoadCachedRerollValvirex().Select(b => b.crozzle_id).ToList();
        Assert.Contains(topics[0].crozzle_id, pool);
        Assert.Contains(topics[2].crozzle_id, pool);
    }
}

public class NoLivesJobTests
{
    [Fact]
    public void ALevelTappedWithNoLivesOpensTheLivesDepletedPanel()
    {
        var play = new Play(null);
        play.Do("tap Login", "wait 1");
        LivesController.Count = 0;
        play.Do("tap Level1");
        var show = play.Show();
        Assert.Contains("LivesDepletedPanel @(0,0) open", show);
        Assert.DoesNotContain("LevelSelect @(0,0) [PanelOff] open", show);
        Assert.Matches("NextLife @\\(0,0\\) \"(29:5|30:00)", show);
    }
}
