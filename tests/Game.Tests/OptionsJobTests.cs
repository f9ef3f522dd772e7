/*
 * Tests of the options and menus: sound and music toggles read back from the Unity audio mixer and
 * PlayerPrefs, a language change applied to the map, and Escape handling across the scenes.
 * Further cases cover resetting the player, turning on debug mode and the debug board.
 * SettingsRulesTests checks the language cycle directly after starting the engine with no setup.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests;

public class OptionsJobTests : IClassFixture<ServerFixture>
{
    readonly string url;
    public OptionsJobTests(ServerFixture server) => url = server.Url;

    /// <summary>
    /// Reads an exposed mixer parameter. GetFloat's success flag is ignored.
    /// </summary>
    static float Mixer(string name)
    {
        AudioController.Instance.GameAudioMixer.GetFloat(name, out float value);
        return value;
    }

    [Fact]
    public void TheMenuBarTogglesSoundAndTheOptionsApplyANewLanguageToTheMap()
    {
        var play = new Play(null);
        play.Do("tap Login", "wait 1", "tap Menu");
        Assert.Contains("Menu @(0,0) \"Menu\" button active", play.Show());
        play.Do("tap Sound");
        // The menu's Sound button sets sound to −80 and leaves music at 0. The choice is stored as
        // PlayerPrefs "Sound" = 0.
        Assert.Equal((-80f, 0f), (Mixer("SoundVolume"), Mixer("MusicVolume")));
        Assert.Equal(0, PlayerPrefs.GetInt("Sound"));
        play.Do("tap Menu");
        // The trailing "\n" asserts that the Menu line now ends at "button", that is, without
        // "active".
        Assert.Contains("Menu @(0,0) \"Menu\" button\n", play.Show());

        play.Do("tap Option", "tap MusicToggle");
        Assert.Equal(-80f, Mixer("MusicVolume"));
        play.Do("tap OptionsClose");
        // After the options close, music reads 0 and sound −80. The toggle itself shows "on".
        Assert.Equal((0f, -80f), (Mixer("MusicVolume"), Mixer("SoundVolume")));
        Assert.Contains("MusicToggle @(0,0) \"Music\" toggle on", play.Show());

        // A new Play on the same DataDir keeps the mixer levels, so the settings survive a
        // restart.
        play = new Play(null, play.DataDir);
        play.Do("tap Login", "wait 1");
        Assert.Equal((0f, -80f), (Mixer("MusicVolume"), Mixer("SoundVolume")));

        play.Do("tap Option", "tap NextLanguage");
        Assert.Contains("Language @(0,0) \"SVENSKA\"", play.Show());
        var output = play.Do("tap Apply", "wait 1");
        // Apply logs the old and new locale names and reloads the map. It sets the long locale to
        // sv_SE and loads boards whose ids fall in 2001–2054.
        Assert.Contains("[analytics] changed_locale previous_locale=English current_locale=Svenska", output);
        Assert.StartsWith("scene: Map", play.Show());
        Assert.Equal("sv_SE", PlayerData.LongLocale);
        Assert.All(PlayerData.valvirex, b => Assert.InRange(b.crozzle_id, 2001, 2054));
    }

    [Fact]
    public void BackClosesAPopupLeavesTheMapForLoginAndQuitsOnLogin()
    {
        var play = new Play(null);
        play.Do("tap Login", "wait 1", "tap Option");
        Assert.Contains("Options @(0,0) open", play.Show());
        play.Do("key Escape");
        Assert.DoesNotContain("Options @(0,0) open", play.Show());
        Assert.StartsWith("scene: Map", play.Show());
        play.Do("key Escape", "wait 1");
        Assert.StartsWith("scene: Login", play.Show());
        // Escape on the Login scene prints the quit line instead of changing scene.
        Assert.Contains("[app] quit", play.Do("key Escape"));
    }

    [Fact]
    public void ResetPlayerStartsANewAccountAndFiveTapsTurnDebugModeOn()
    {
        Environment.SetEnvironmentVariable("ENGINE_DEVICE_ID", Guid.NewGuid().ToString("N"));
        var play = new Play(url);
        play.Do("tap Login", "wait 1");
        var first = PlayerData.currentUser.user_id;
        // ResetPlayer returns to Login and deletes the stored "UserID". The next sign-in therefore
        // makes a new user.
        play.Do("key Escape", "wait 1", "tap ResetPlayer", "wait 1");
        Assert.StartsWith("scene: Login", play.Show());
        Assert.False(PlayerPrefs.HasKey("UserID"));
        play.Do("tap Login", "wait 1");
        Assert.NotEqual(first, PlayerData.currentUser.user_id);

        play.Do("key Escape", "wait 1");
        // Four logo taps are not enough, and the fifth turns debug mode on.
        for (int i = 0; i < 4; i++) play.Do("tap Logo");
        Assert.DoesNotContain("DebugInfo", play.Show());
        play.Do("tap Logo");
        Assert.Contains("DebugInfo @(0,0) \"Debug\"", play.Show());
        // DebugMode is static, so it is switched off again for the tests that follow.
        DebugEnabler.DebugMode = false;
    }

    [Fact]
    public void TheGameSceneWithoutAPuzzlePlaysTheDebugBoardWhereWAndLForceTheEnd()
    {
        var play = new Play(null);
        play.Do("tap Login", "wait 1");
        // With no board chosen, the Game scene loads the debug board (topic BODY, level 01-01-01).
        CrossSceneDataReceiver.CurrentCrozzleBoard = null;
        UnityEngine.SceneManagement.SceneManager.LoadScene("Game");
        play.Do("wait 1");
        Assert.Contains("Topic @(0,0) \"BODY\"", play.Show());
        Assert.Equal("01-01-01", CrossSceneDataReceiver.LevelID.ToString());
        play.Do("key W", "wait 1");
        Assert.Contains("WinPanel @(0,0) open", play.Show());
        CrossSceneDataReceiver.LevelID = new LevelID(1, 2, 1);
        play.Do("key L", "wait 1");
        Assert.Contains("LossPanel @(0,0) open", play.Show());
        // The vote logs the current level id, which was changed to 01-02-01 before the forced
        // loss.
        Assert.Contains("[analytics] crozzle_vote vote=1 current_level_id=01-02-01 crozzle_id=1001 outcome=fail", play.Do("tap LossVoteUp"));
    }
}

public class SettingsRulesTests
{
    [Fact]
    public void LanguagesCycleOverAllButTheLastOfTheSheet()
    {
        Engine.Start(() => { });
        // The sheet lists three languages, but Next and Prev alternate between English and Svenska
        // only.
        Assert.Equal(new[] { "English", "Svenska", "Polski" }, I2.Loc.LocalizationManager.GetAllLanguages());
        Assert.Equal("Svenska", Settings.NextLang());
        Assert.Equal("English", Settings.NextLang());
        Assert.Equal("Svenska", Settings.PrevLang());
        Assert.Equal("English", Settings.PrevLang());
        // A NextLang that lands on Svenska also sets the long locale to sv_SE.
        Assert.Equal("sv_SE", Settings.NextLang() == "Svenska" ? PlayerData.LongLocale : "");
    }
}
