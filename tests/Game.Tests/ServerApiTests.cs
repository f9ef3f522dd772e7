/*
 * Runs the game's API classes against the in-process server started by ServerFixture. Every helper
 * asserts right after the call returns, so each callback must already have run by then. Scene
 * points ENGINE_WEB_BASE at the server, sets a fresh device id, starts the engine with
 * GlobalController and ServerAPI, and clears player and Facebook state. Ok and Code turn a
 * callback-style call into a value to assert on. Dispose unsets both environment variables again.
 */
using System.Net;
using System.Net.Sockets;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Events;
using Valvirex.API;
using Xunit;
using V = Valvirex.API.Valvirex;

namespace Game.Tests;

/// <summary>
/// xUnit gives every test in this class the same ServerFixture, so the fresh device id from each
/// Scene keeps each test's signed-in user apart.
/// </summary>
public class ServerApiTests : IClassFixture<ServerFixture>, IDisposable
{
    readonly string url;

    public ServerApiTests(ServerFixture server) => url = server.Url;

    public void Dispose()
    {
        // Environment variables are process-wide, so clearing them keeps later tests from
        // inheriting this server's address or device id.
        Web(null);
        Environment.SetEnvironmentVariable("ENGINE_DEVICE_ID", null);
    }

    /// <summary>
    /// Passing null removes the variable instead of setting it to an empty value.
    /// </summary>
    static void Web(string at) => Environment.SetEnvironmentVariable("ENGINE_WEB_BASE", at);

    void Scene()
    {
        Web(url);
        Environment.SetEnvironmentVariable("ENGINE_DEVICE_ID", Guid.NewGuid().ToString("N"));
        Engine.Start(() => { Engine.Add<GlobalController>("GlobalController"); Engine.Add<ServerAPI>("ServerAPI"); });
        // Reset and LogOut run after the engine starts, so each test begins with no current user
        // and no Facebook login.
        PlayerData.Reset();
        FB.LogOut();
    }

    static string SignIn()
    {
        bool done = false;
        // The assert requires SetUpAuth to have finished before it returns; the result is the id
        // of the user it signed in.
        ServerAPI.Instance.SetUpAuth(() => done = true);
        Assert.True(done);
        return PlayerData.currentUser.user_id;
    }

    static T Ok<T>(Action<UnityAction<T>> call)
    {
        T r = default; bool hit = false;
        // The tuple assignment stores the value and marks the call as answered, so a callback that
        // never fires fails the test instead of yielding default.
        call(x => (r, hit) = (x, true));
        Assert.True(hit);
        return r;
    }

    static long Code<T>(Action<UnityAction<T>, UnityAction<long, string, string>> call)
    {
        long code = -1; bool hit = false;
        // code stays -1 if the failure callback never runs; the two string arguments are ignored.
        call(_ => hit = true, (c, _, _) => code = c);
        Assert.False(hit);
        return code;
    }

    static Users.UsersRequest Device() => new() { credentials = Authentication.GetDeviceCredentials() };

    [Fact]
    public void AGetThatCannotConnectTakesTheClientOfflineForEveryLaterCall()
    {
        Scene();
        // Port 0 makes the listener take a free port; stopping it right away leaves an address
        // with nothing listening.
        var closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        Web("http://127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port);
        closed.Stop();

        // A failed POST reports code 0 but leaves the client online; the failed GET that follows
        // is what sets isOffline.
        Assert.Equal(0, Code<Sessions>((ok, fail) => Users.Post(Device(), ok, fail)));
        Assert.False(ServerAPI.Instance.isOffline);
        Assert.Equal(0, Code<Users>((ok, fail) => Users.Get("1", ok, fail)));
        Assert.True(ServerAPI.Instance.isOffline);

        // Even with the live address back, both calls still fail with 0, because isOffline is not
        // cleared by itself.
        Web(url);
        Assert.Equal(0, Code<Sessions>((ok, fail) => Users.Post(Device(), ok, fail)));
        Assert.Equal(0, Code<Users>((ok, fail) => Users.Get("1", ok, fail)));

        ServerAPI.Instance.isOffline = false;
        Assert.NotEmpty(Ok<Sessions>(cb => Users.Post(Device(), cb, null)).session.token);
    }

    [Fact]
    public void RefusalsGoToOnFailWithTheirCodeAndKeepTheClientOnline()
    {
        Scene();
        SignIn();
        // Signing in as an unknown local user gives 404, and reading user "1" as a different user
        // gives 403; neither refusal sets isOffline.
        var stranger = new Users.UsersRequest { credentials = new() { new Users.Credential { type = "local", user_name = "nobody", password = "x" } } };
        Assert.Equal(404, Code<Sessions>((ok, fail) => Sessions.Post(stranger, ok, fail)));
        Assert.Equal(403, Code<Users>((ok, fail) => Users.Get("1", ok, fail)));
        Assert.False(ServerAPI.Instance.isOffline);
    }

    [Fact]
    public void TheApiClassesParseWhatTheServerAnswers()
    {
        Scene();
        var id = SignIn();
        const string loc = "en_GB";

        var ab = Ok<ABTests>(ABTests.Get).tests.Single();
        Assert.Equal(("1", "tile_colors", true), (ab.testid, ab.name, ab.active));
        Assert.Equal("1", Ok<ABTests>(cb => ABTests.Get("1", cb)).tests.Single().testid);
        Assert.Equal("GB", Ok<Countries>(Countries.Get).countries.Single().code);
        Assert.Equal(new[] { "en_GB", "sv_SE" }, Ok<Locales>(Locales.Get).locales.Select(l => l.code));
        Assert.Contains(Ok<Localizations>(cb => Localizations.Get("sv_SE", cb)).localizations, l => l.key == "PLAY" && l.value == "Spela");
        Assert.Equal(new[] { 1, 2 }, Ok<Maps>(Maps.Get).maps.Select(m => m.order));
        Assert.Equal(new[] { 20, 60, 150 }, Ok<Items>(cb => Items.Get("SE", cb)).items.Select(i => i.gems));
        // AppViews.Get is read into the Items type, and every item carries the country code that
        // was asked for.
        Assert.All(Ok<Items>(cb => AppViews.Get("DE", cb)).items, i => Assert.Equal("DE", i.country_code));
        Ok<Events.Empty>(cb => Events.Post(new Events.Event { type = "open", data = "map" }, cb));

        var anon = Ok<Games>(cb => AnonGames.Post(new Games.GameRequest { crozzle_id = "1001", score = 2 }, cb));
        Assert.Equal(("1001", "won"), (anon.game.crozzle_id, anon.game.result));
        Assert.Null(anon.user);
        // crozzle ids come back as long and in the order they were requested.
        Assert.Equal(new long[] { 1001, 2055 }, Ok<MultipleValvirex>(cb => MultipleValvirex.Post(new[] { "1001", "2055" }, cb)).valvirex.Select(b => b.crozzle_id));
        var board = Ok<V>(cb => V.Get("1002", cb)).crozzle;
        Assert.Equal((1002L, 101L, "01-01-01"), (board.crozzle_id, board.topic_id, board.level_id));

        // The local function builds games for the signed-in user, all with score 3.
        Games.GameRequest Game(string cr, string lvl) => new() { crozzle_id = cr, user_id = id, score = 3, level_id = lvl };
        var game = Ok<Games>(cb => Games.Post(Game("1001", "1-1-1"), cb, null));
        Assert.Equal((id, "1001"), (game.user.user_id, game.game.crozzle_id));
        Ok<Games>(cb => Batches.Post(Batches.MakeList("", new List<Games.GameRequest> { Game("1004", "1-1-2"), Game("1007", "1-1-3") }), cb, null));
        // The level ids posted as "1-1-1" to "1-1-3" come back zero-padded as "01-01-01" to
        // "01-01-03". Here topic_id is a string, while on a board it is a long.
        var progress = Ok<UserProgress>(cb => UserProgress.Get(id, PlayerData.LongLocale, cb, null)).games;
        Assert.Equal(new[] { "01-01-01", "01-01-02", "01-01-03" }, progress.Select(g => g.level_id));
        Assert.Equal(new[] { "105", "113", "116" }, progress.Select(g => g.topic_id));
        Assert.All(progress, g => Assert.True(g.IsCompleted));

        var reroll = Ok<RerollValvirex>(cb => RerollValvirex.Post(id, loc, new RerollValvirex.RerollRequest { topic_ids_in_pool = new() { "119" } }, cb, null));
        // Twenty distinct topics come back, none of them the pooled 119 and none marked hard.
        Assert.Equal(20, reroll.valvirex.Select(b => b.topic_id).Distinct().Count());
        Assert.DoesNotContain(reroll.valvirex, b => b.topic_id == 119 || b.isHardCrozzle);
        var mine = Ok<UserValvirex>(cb => UserValvirex.Post(id, loc, new UserValvirex.UserValvirexRequest(), cb, null, "02-03-01"));
        // Range(1046, 9) expects crozzle ids 1046 through 1054 for level "02-03-01".
        Assert.Equal(Enumerable.Range(1046, 9).Select(i => (long)i), mine.valvirex.Select(b => b.crozzle_id));

        var moves = Ok<Purchases>(cb => Purchases.Post("moves", cb));
        // Gems go from 13 after "moves" to 3 after "lives". With 3 left, the third "lives" Post
        // never reaches its success callback.
        Assert.Equal(("moves", id, 13), (moves.purchase.purchase_type, moves.purchase.user_id, moves.user.gems));
        Assert.Equal(3, Ok<Purchases>(cb => Purchases.Post("lives", cb)).user.gems);
        bool bought = false;
        Purchases.Post("lives", _ => bought = true);
        Assert.False(bought);

        var pack = new Purchases.ReceiptRequest { locale = loc, platform = "android", receipt = new Purchases.Receipt(99, "SEK", "consumable.gempack.small", Guid.NewGuid().ToString("N"), null) };
        // The receipt token is new, so the first try gets 402. After MarkPaid the same request
        // succeeds and gems go from 3 to 23.
        Assert.Equal(402, Code<Purchases>((ok, fail) => Purchases.PostItem("5677071464398848", pack, ok, fail)));
        ServerStandIn.MarkPaid(pack.receipt.token);
        Assert.Equal(23, Ok<Purchases>(cb => Purchases.PostItem("5677071464398848", pack, cb, null)).user.gems);

        var user = Ok<Users.User>(cb => Users.Put(id, new Users.GetShardsRequest { shards = 12 }, cb, null));
        // After sending 12 shards, gems go from 23 to 24 and shards end at 2.
        Assert.Equal((24, 2), (user.gems, user.shards));
        Assert.Equal(id, Ok<Users.User>(cb => Users.Delete(id, null, cb)).user_id);
        // Once the user is deleted, reading it with its own id gives 401.
        Assert.Equal(401, Code<Users>((ok, fail) => Users.Get(id, ok, fail)));
    }
}
