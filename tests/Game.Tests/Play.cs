using UnityEngine;

namespace Game.Tests;

/// <summary>Plays the host's scenes by typed commands, as a person at the device would.</summary>
public sealed class Play
{
    readonly StringWriter output = new();
    public string DataDir { get; }

    public Play(string web, string dataDir = null)
    {
        DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("ENGINE_DATA_DIR", DataDir);
        Environment.SetEnvironmentVariable("ENGINE_WEB_BASE", web);
        PlayerData.Reset();
        foreach (var f in typeof(CrossSceneDataReceiver).GetFields()) f.SetValue(null, null);
        GlobalController.HasLaunched = false;
        Settings.Initialized = false;
        Facebook.Unity.FB.Reset();
        LeanTween.Reset();
        Console.SetOut(output);
        TypedInput.Start(Scenes.All);
    }

    /// <summary>A new device that has signed in (online when web is the server's address).</summary>
    public static Play SignedIn(string web)
    {
        Environment.SetEnvironmentVariable("ENGINE_DEVICE_ID", Guid.NewGuid().ToString("N"));
        var play = new Play(web);
        play.Do("tap Login", "wait 1");
        return play;
    }

    /// <summary>Carries out the command lines and returns what they printed.</summary>
    public string Do(params string[] commands)
    {
        int from = output.GetStringBuilder().Length;
        foreach (var c in commands) TypedInput.Command(c);
        return output.ToString().Substring(from);
    }

    public string Output => output.ToString();
    public string Show() => TypedInput.Show();
}
