using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests;

/// <summary>A fresh engine for one test: its own PlayerPrefs folder and one scene built by the test.</summary>
public static class Engine
{
    public static void Start(Action build)
    {
        var dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("ENGINE_DATA_DIR", dir);
        Runtime.Reset(new[] { ("Test", build) });
        Runtime.LoadNow(0);
    }

    public static T Add<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();
}
