/*
 * Checks the Facebook features end to end. FacebookJobTests drives a signed-in game through Play
 * and covers connecting a Facebook account, signing in with a Facebook id that another account
 * already owns, and sharing invites. AuthenticationRulesTests calls Authentication directly in a
 * bare scene to check which device credentials are sent and which user a device ends up with. In
 * both classes the FACEBOOK_TEST_USER_ID variable chooses the Facebook account that the next login
 * returns, so each test sets it before logging in and clears it afterwards.
 */
using Facebook.Unity;
using UnityEngine;
using Valvirex.API;
using Xunit;

namespace Game.Tests;

public class FacebookJobTests : IClassFixture<ServerFixture>, IDisposable
{
    readonly string url;
    public FacebookJobTests(ServerFixture server) => url = server.Url;
    /// <summary>
    /// xUnit disposes the class after each test, so no test inherits the previous one's Facebook
    /// account.
    /// </summary>
    public void Dispose() => Environment.SetEnvironmentVariable("FACEBOOK_TEST_USER_ID", null);

    static string NewFacebookAccount()
    {
        // A fresh id for each test, so no user on the shared server already holds it.
        var id = "fb" + Guid.NewGuid().ToString("N");
        Environment.SetEnvironmentVariable("FACEBOOK_TEST_USER_ID", id);
        return id;
    }

    /// <summary>
    /// Reads the user as the server stores it; the value is returned right after the call, so the
    /// success callback must have run synchronously by then.
    /// </summary>
    static Users.User ServerUser(string id)
    {
        Users.User user = null;
        Users.Get(id, u => user = u.user, (c, p, m) => Assert.Fail("no user " + c));
        return user;
    }

    [Fact]
    public void ConnectLinksTheFacebookAccountToThePlayer()
    {
        var fb = NewFacebookAccount();
        var play = Play.SignedIn(url);
        Assert.Contains("FacebookConnect @(0,0) \"Connect with Facebook\" button", play.Show());
        var output = play.Do("tap FacebookConnect", "wait 1");
        Assert.Contains($"[facebook] login {fb}", output);
        Assert.Contains($"[analytics] facebook_login facebook_id={fb}", output);
        Assert.DoesNotContain("FacebookConnect", play.Show());
        Assert.Equal(fb, PlayerPrefs.GetString("FacebookId"));
        Assert.Equal(fb, ServerUser(PlayerData.currentUser.user_id).facebook_id);

        // A second Play on the same data folder checks that, after signing in again, the connect
        // button is still there but shown off.
        var again = new Play(url, play.DataDir);
        again.Do("tap Login", "wait 1");
        Assert.Contains("FacebookConnect @(0,0) \"Connect with Facebook\" button off", again.Show());
    }

    [Fact]
    public void AFacebookIdOfAnotherAccountSignsInAsThatAccount()
    {
        var fb = NewFacebookAccount();
        // The first signed-in player links the new Facebook id, making that user its owner.
        Play.SignedIn(url).Do("tap FacebookConnect", "wait 1");
        var owner = PlayerData.currentUser.user_id;

        var play = Play.SignedIn(url);
        Assert.NotEqual(owner, PlayerPrefs.GetString("UserID"));
        // A different signed-in user connecting with the same Facebook id is expected to switch
        // the device to the owner, including the cached user.
        play.Do("tap FacebookConnect", "wait 1");
        Assert.Equal(owner, PlayerPrefs.GetString("UserID"));
        Assert.Equal(fb, PlayerPrefs.GetString("FacebookId"));
        Assert.Equal(owner, GlobalController.LoadCachedUser().user_id);
    }

    [Fact]
    public void InvitesShareTheInviteTextWithItsLinkAndTheAppInviteGoesToFacebook()
    {
        var play = Play.SignedIn(url);
        var output = play.Do("tap InviteFriends", "wait 1", "tap Invite");
        Assert.Contains("InviteFriendsPanel @(0,0) open", play.Show());
        var invite = I2.Loc.LocalizationManager.GetTermTranslation("VALVIREX_INVITE_MESSAGE");
        // The invite text is followed directly by the link, with no separator, and outside a game
        // the link differs from the one used in a level.
        Assert.Contains($"[share] text=\"{invite}https://tosto.re/valvirex\"", output);

        CrossSceneDataReceiver.LevelID = new LevelID(1, 1, 3);
        GlobalController.Instance.LoadGame(PlayerData.valvirex[0]);
        play.Do("wait 1");
        output = play.Do("tap InviteFriend");
        Assert.Contains($"[share] text=\"{invite}https://share.example/valvirex\"", output);

        // The manager type is looked up by name in the Game assembly through reflection, and
        // ShareLink is called after logging out.
        var manager = (MonoBehaviour)UnityEngine.Object.FindObjectOfType(Type.GetType("Facebook.Unity.Example.FacebookManager, Game"));
        FB.LogOut();
        manager.GetType().GetMethod("ShareLink").Invoke(manager, null);
        Assert.Contains("[facebook] app invite https://play.google.com/store/apps/details?id=com.example.valvirex", play.Output);
    }
}

public class AuthenticationRulesTests : IClassFixture<ServerFixture>
{
    readonly string url;
    public AuthenticationRulesTests(ServerFixture server) => url = server.Url;

    /// <summary>
    /// A fresh device id makes SetUpAuth create a new server user for every test, and FB.Reset
    /// clears any Facebook login left by an earlier test.
    /// </summary>
    void Scene()
    {
        Environment.SetEnvironmentVariable("ENGINE_WEB_BASE", url);
        Environment.SetEnvironmentVariable("ENGINE_DEVICE_ID", Guid.NewGuid().ToString("N"));
        Engine.Start(() => { Engine.Add<GlobalController>("GlobalController"); Engine.Add<ServerAPI>("ServerAPI"); });
        PlayerData.Reset();
        FB.Reset();
    }

    static void Login(string fb)
    {
        Environment.SetEnvironmentVariable("FACEBOOK_TEST_USER_ID", fb);
        FB.LogInWithPublishPermissions(new[] { "publish_actions" });
    }

    [Fact]
    public void DeviceCredentialsCarryTheFacebookLoginAndTheLocalOneOnlyForANewUser()
    {
        Scene();
        // With the argument false, the local credential appears only while there is no Facebook
        // login; once logged in, false leaves only the Facebook one.
        Assert.Equal(new[] { "local" }, Authentication.GetDeviceCredentials(false).Select(c => c.type));
        Login("fb-rules");
        var both = Authentication.GetDeviceCredentials();
        Assert.Equal(new[] { "facebook", "local" }, both.Select(c => c.type));
        Assert.Equal(("fb-rules", "token-fb-rules"), (both[0].facebook_id, both[0].access_token));
        Assert.Equal(new[] { "facebook" }, Authentication.GetDeviceCredentials(false).Select(c => c.type));
    }

    [Fact]
    public void ATakenDeviceWithAnUnknownFacebookIdSignsInLocallyAndLinksFacebook()
    {
        Scene();
        bool done = false;
        ServerAPI.Instance.SetUpAuth(() => done = true);
        var user = PlayerData.currentUser.user_id;
        // Removing UserID and Token makes the device look unknown locally, while the server still
        // holds this device's local credential for the user.
        PlayerPrefs.DeleteKey("UserID");
        PlayerPrefs.DeleteKey("Token");

        var fb = "fb" + Guid.NewGuid().ToString("N");
        Login(fb);
        done = false;
        var auth = new Authentication();
        auth.CreateNewUser(new Users.UsersRequest { credentials = Authentication.GetDeviceCredentials() }, () => done = true);
        Assert.True(done);
        // Creating a user with the Facebook and local credentials is expected to complete and
        // resolve to the existing user, with the unknown Facebook id now saved as linked.
        Assert.Equal((user, fb), (auth.UserID, PlayerPrefs.GetString("FacebookId")));

        // With all local prefs gone, the same credentials must still lead back to the same user,
        // since the Facebook id is now linked to it.
        PlayerPrefs.DeleteAll();
        done = false;
        auth = new Authentication();
        auth.CreateNewUser(new Users.UsersRequest { credentials = Authentication.GetDeviceCredentials() }, () => done = true);
        Assert.True(done);
        Assert.Equal(user, auth.UserID);
        Environment.SetEnvironmentVariable("FACEBOOK_TEST_USER_ID", null);
    }
}
