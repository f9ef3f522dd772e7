using System;
using UnityEngine;
using System.Globalization;

public static class LivesController
{
    /// The maximum amount of lives
    public static readonly int MaxLives = 5;

    /// The amount of time it takes for a life to regenerate.
    private static readonly float RegenerationDuration = 30 * 60; // 1800 seconds

    /// Key for storing the lives count in player prefs
    private static readonly string CountPlayerPrefName = "LivesCount";

    /// Key for storing the time of last update in player prefs
    private static readonly string TimerPlayerPrefName = "LivesTimer";

    /// Gets or sets the lives count 
    public static int Count
    {
        // A missing key reads as full lives.
        get { return PlayerPrefs.GetInt(CountPlayerPrefName, MaxLives); }
        set
        {
            var currentCount = Count;
            // Out-of-range values are clamped to 0..MaxLives, so 7 stores 5.
            var newCount = Mathf.Clamp(value, 0, MaxLives);

            PlayerPrefs.SetInt(CountPlayerPrefName, newCount);

            Singleton<EventManager>.Instance.Invoke<LivesCountChangedEvent>(new LivesCountChangedEvent(newCount));

            // If we were at max and now we're below it, 
            // mark the time when it should regenerate.
            if (currentCount == MaxLives && newCount < MaxLives)
                ResetTimer();
        }
    }

    /// Gets or sets the time of last update
    public static DateTime Timer
    {
        get
        {
            var now = Now.ToString(CultureInfo.InvariantCulture);
            // With no saved timer, the getter returns now, so zero time has elapsed.
            var time = PlayerPrefs.GetString(TimerPlayerPrefName, now);

            return DateTime.Parse(time, CultureInfo.InvariantCulture);
        }
        set
        {
            // Writing and parsing with the invariant culture keeps the stored string readable
            // whatever the device locale.
            var time = value.ToString(CultureInfo.InvariantCulture);
            PlayerPrefs.SetString(TimerPlayerPrefName, time);
        }
    }

    /// Gets the time left until the next cycle.
    public static TimeSpan TimeUntilRegeneration
    {
        get
        {
            var duration = TimeSpan.FromSeconds(RegenerationDuration);
            var difference = Now - Timer;

            // The result goes negative once more than 1800 s pass without RegenerateLives running.
            return duration - difference;
        }
    }
    
    /// Regenerates lives depending on how much time has passed since last time this method was called.
    public static void RegenerateLives()
    {
        var difference = Now - Timer;
        var elapsedSeconds = (float)difference.TotalSeconds;
        // For example, 4000 s elapsed gives 2 cycles, moves the timer on by 3600 s, and leaves 400
        // s counted toward the next life.
        var cycles = (int)(elapsedSeconds / RegenerationDuration);

        if (cycles > 0)
        {
            // The timer advances by whole cycles rather than to now, so partial progress carries
            // over.
            Timer = Timer.AddSeconds(cycles * RegenerationDuration);
            // Count clamps at MaxLives, so cycles beyond the cap are lost.
            Count += cycles;
        }
    }

    private static DateTime Now
    {
        get { return DateTime.UtcNow; }
    }

    private static void ResetTimer()
    {
        Timer = Now;
    }
    
}
