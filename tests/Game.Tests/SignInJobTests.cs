/*
 * Plays the game through Play scripts of "tap", "wait" and "key" steps, then checks the scene text
 * from Show and the log lines in Output. SignInJobTests covers the login screen, a new and a
 * returning device against the shared server, offline sign-in, and servers that refuse sign-in.
 * LevelSelectJobTests picks a level offline, then against a server built from bundled data with
 * the 01-01 boards removed. Tests that need a particular device set ENGINE_DEVICE_ID to a new GUID
 * themselves.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;
using UnityEngine;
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
        // A null address gives a Play with no server to reach.
        var play = new Play(null);
        Assert.StartsWith("scene: Login", play.Show());
        Assert.Contains("Login @(0,0) \"Login\" button", play.Show());
        Assert.Contains("[analytics] app_launch", play.Output);
        Assert.Contains("[facebook] init", play.Output);
        Assert.Contains("[facebook] activate app", play.Output);
        Assert.Equal(("DefaultMusic", true), (AudioController.Instance.MusicSource.clip.name, AudioController.Instance.MusicSource.isPlaying));
    }

    [Fact]
    public void NewDeviceOnlineCreatesAUserAndAReturningDeviceSeesItsStars()
    {
        // A new GUID means the server holds no user for this device.
        Environment.SetEnvironmentVariable("ENGINE_DEVICE_ID", Guid.NewGuid().ToString("N"));
        var play = new Play(url);
        play.Do("tap Login", "wait 1");
        var show = play.Show();
        Assert.StartsWith("scene: Map", show);
        Assert.Contains("Gems @(0,0) \"15\"", show);
        // Level1 is current, and the pointer sits at its position.
        Assert.Contains("Level1 @(-2,-6) [LevelCurrent]", show);
        Assert.Contains("PointerUI @(-2,-6) [Pointer]", show);
        Assert.Contains("Level2 @(2,8) [LevelLocked]", show);
        var user = PlayerData.currentUser.user_id;
        Assert.Contains($"[analytics] user id {user}", play.Output);
        // The third game's board is one the server no longer holds; a gem was earned offline.
        foreach (var sub in new[] { "01-01-01", "01-01-02", "01-01-03" })
            Games.Post(new Games.GameRequest { crozzle_id = sub == "01-01-03" ? "999999" : "1001", user_id = user, score = 3, level_id = sub }, g => { }, (c, p, m) => Assert.Fail("game not recorded"));
        GlobalController.UpdateShardsOffline(10);

        // Reusing the first run's DataDir, with the same device id still set, makes this a
        // returning device: no POST /api/v1/users is sent.
        var again = new Play(url, play.DataDir);
        again.Do("tap Login", "wait 1");
        show = again.Show();
        Assert.Equal(user, PlayerData.currentUser.user_id);
        Assert.DoesNotContain("POST /api/v1/users ", again.Output);
        // After three three-star games, Level1 shows gold with a gold third star and Level2
        // becomes current. Gems read 16, one more than the 15 the first run showed.
        Assert.Contains("Level1 @(-2,-12.5) [LevelGold]", show);
        Assert.Contains("Star3 @(-2,-13.5) [StarGold]", show);
        Assert.Contains("Level2 @(2,1.5) [LevelCurrent]", show);
        Assert.Contains("Gems @(0,0) \"16\"", show);
        // No downloads are still running, and the cached played boards include 1001, the board the
        // server still holds.
        Assert.Equal(0, GlobalController.DownloadingInProgress);
        Assert.Contains(GlobalController.LoadCachedPlayedValvirex(), b => b.crozzle_id == 1001);

        // A level tapped while the past boards are still being read downloads its board.
        PlayerData.pastValvirex.Clear();
        again.Do("tap Level1", "wait 1");
        // The panel opens as PanelLocked, and the sublevel text comes from the downloaded board.
        Assert.Contains("LevelSelect @(0,0) [PanelLocked] open", again.Show());
        Assert.Contains("Sublevel1Text @(0,0) \"BODY\"", again.Show());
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
        Assert.Contains("Level1 @(-2,-6) [LevelCurrent]", show);
        Assert.True(ServerAPI.Instance.isOffline);
        Assert.Equal(54, PlayerData.valvirex.Count);
    }

    /// <summary>A server that answers every request with an empty body and the code answer gives its "METHOD /path".</summary>
    static WebApplication Refusing(Func<string, int> answer)
    {
        var app = WebApplication.CreateBuilder().Build();
        app.Urls.Add("http://127.0.0.1:0");
        // Run installs a single terminal handler, so every request gets only the status code
        // chosen by answer and an empty body.
        app.Run(c => { c.Response.StatusCode = answer(c.Request.Method + " " + c.Request.Path); return Task.CompletedTask; });
        // The app is started before it is returned, so Urls already holds the bound address.
        app.StartAsync().GetAwaiter().GetResult();
        return app;
    }

    [Theory]
    [InlineData(500, "500")]
    [InlineData(409, "500")]
    [InlineData(409, "404 500")]
    public void ASignInTheServerRefusesGoesOnOfflineWithTheLocalUser(int users, string sessions)
    {
        var answers = new Queue<int>(sessions.Split(' ').Select(int.Parse));
        // POST /api/v1/users always gets the users code. Sessions POSTs take the queued codes in
        // order, and every other call gets 500. For (409, "404 500"): users 409, then sessions
        // 404, then 500, then 500 for the rest.
        var server = Refusing(call => call == "POST /api/v1/users" ? users : call == "POST /api/v1/sessions" && answers.Count > 0 ? answers.Dequeue() : 500);
        Environment.SetEnvironmentVariable("ENGINE_DEVICE_ID", Guid.NewGuid().ToString("N"));
        var play = new Play(server.Urls.First());
        play.Do("tap Login", "wait 1");
        // In every case the client still reaches the Map with 15 gems and stays offline.
        Assert.StartsWith("scene: Map", play.Show());
        Assert.Contains("Gems @(0,0) \"15\"", play.Show());
        Assert.True(ServerAPI.Instance.isOffline);
        server.DisposeAsync().AsTask().GetAwaiter().GetResult();
        Environment.SetEnvironmentVariable("ENGINE_DEVICE_ID", null);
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
        // Sublevel1 is on and white while Sublevel2 is locked.
        Assert.Equal(Color.white, GameObject.Find("Sublevel1Text").GetComponent<TMPro.TextMeshProUGUI>().color);

        play.Do("tap Sublevel1");
        // The three boards of "01-01-01" keep PlayerData.valvirex order; Topic2 shows the second
        // board's topic in upper case.
        var topics = PlayerData.valvirex.Where(b => b.level_id == "01-01-01").ToList();
        Assert.Contains($"Topic2Text @(0,0) \"{topics[1].topic.ToUpper()}\"", play.Show());

        play.Do("tap Topic2", "wait 1");
        Assert.StartsWith("scene: Game", play.Show());
        Assert.Equal(topics[1].crozzle_id, CrossSceneDataReceiver.CurrentCrozzleBoard.crozzle_id);
        Assert.Equal("01-01-01", CrossSceneDataReceiver.LevelID.ToString());
        // Starting the second topic puts the first and third boards into the cached reroll pool.
        var pool = GlobalController.LoadCachedRerollValvirex().Select(b => b.crozzle_id).ToList();
        Assert.Contains(topics[0].crozzle_id, pool);
        Assert.Contains(topics[2].crozzle_id, pool);

        // A server with no boards for level 01-01: each sublevel takes the bundled boards of its own place.
        var (bundled, data) = (Path.Combine(AppContext.BaseDirectory, "Data", "Valvirex"), Path.Combine(play.DataDir, "server"));
        foreach (var f in Directory.GetFiles(bundled, "*.json", SearchOption.AllDirectories))
        {
            var to = Path.Combine(data, "Valvirex", Path.GetRelativePath(bundled, f));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            // Each bundled JSON file is copied without the boards whose lvl_id starts with
            // "01-01". A missing lvl_id is read as "", so that board is kept.
            File.WriteAllText(to, new JArray(JArray.Parse(File.ReadAllText(f)).Where(b => !((string)b["lvl_id"] ?? "").StartsWith("01-01"))).ToString());
        }
        var server = ServerStandIn.Build(new[] { "--urls", "http://127.0.0.1:0" }, data);
        server.StartAsync().GetAwaiter().GetResult();
        play = Play.SignedIn(server.Urls.First());
        play.Do("tap Level1");
        var level = GameObject.Find("Level1").GetComponent<LevelUI>();
        // Each sublevel's board list must hold a single level id, and the lists must run 01-01-01,
        // 01-01-02, 01-01-03 in order.
        Assert.Equal(new[] { "01-01-01", "01-01-02", "01-01-03" }, level.ValvirexBoards.Select(l => l.Select(b => b.level_id).Distinct().Single()));
        server.DisposeAsync().AsTask().GetAwaiter().GetResult();
    }
}
