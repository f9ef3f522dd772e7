/*
 * Static store for on/off settings, currently "Music" and "Sound", saved in PlayerPrefs as 1 or 0
 * with a change event per setting, plus helpers over the I2 localization language list. The toggle
 * accessors initialize lazily on first use, so callers need no setup order. SetToggle and
 * ToggleSettings save to PlayerPrefs before raising the event, so listeners already see the stored
 * value.
 */
using System.Collections.Generic;
using Valvirex.API;
using UnityEngine;
using UnityEngine.Events;

public static class Settings
{
    public static bool Initialized;
    public static Dictionary<string, bool> BoolSettings;
    public static Dictionary<string, UnityAction<bool>> BoolEvents;

    public static void SubscribeOnChange(string name, UnityAction<bool> action)
    {
        if (!Initialized)
        {
            Initialize();
        }

        // Only names registered by Initialize have an entry, so a subscription to any other name
        // is silently dropped.
        if (BoolEvents.ContainsKey(name))
        {
            BoolEvents[name] += action;
        }
    }


    public static void SetToggle(string name, bool state)
    {
        if (!Initialized)
        {
            Initialize();
        }

        BoolSettings[name] = state;
        PlayerPrefs.SetInt(name, BoolSettings[name] ? 1 : 0);
        PlayerPrefs.Save();

        // Each event entry starts as null and stays null until someone subscribes.
        if (BoolEvents[name] != null)
        {
            BoolEvents[name].Invoke(BoolSettings[name]);
        }
    }

    public static void ToggleSettings(string name)
    {
        if (!Initialized)
        {
            Initialize();
        }

        BoolSettings[name] = !BoolSettings[name];

        PlayerPrefs.SetInt(name, BoolSettings[name] ? 1 : 0);
        PlayerPrefs.Save();

        if (BoolEvents[name] != null)
        {
            BoolEvents[name].Invoke(BoolSettings[name]);
        }
    }

    public static bool GetBoolSettings(string name)
    {
        if (!Initialized)
        {
            Initialize();
        }

        return BoolSettings[name];
    }

    private static void AddBoolSetting(string name, bool defaultValue = true)
    {
        // A setting that was never saved takes the default true; a saved one is on only when
        // stored as 1.
        if (!PlayerPrefs.HasKey(name))
            BoolSettings.Add(name, defaultValue);
        else
            BoolSettings.Add(name, PlayerPrefs.GetInt(name) == 1);


        BoolEvents.Add(name, null);
    }

    /// <summary>
    /// Calling this again replaces both dictionaries, which drops every existing subscriber.
    /// </summary>
    public static void Initialize()
    {
        BoolSettings = new Dictionary<string, bool>();
        BoolEvents = new Dictionary<string, UnityAction<bool>>();

        AddBoolSetting("Music");
        AddBoolSetting("Sound");

        Initialized = true;
    }

    public static float GetVolume(int percent)
    {
        // Maps 0 to 100 percent linearly onto -80 to 0 dB: 0 gives -80, 50 gives -40 and 100 gives
        // 0. Lerp clamps inputs outside that range.
        return Mathf.Lerp(-80, 0, percent / 100f);
    }

    #region Language

    public static string GetCurrentLang()
    {
        return I2.Loc.LocalizationManager.CurrentLanguage;
    }

    public static int GetCurrentLangIndex()
    {
        var cLang = I2.Loc.LocalizationManager.CurrentLanguage;
        var allLangs = I2.Loc.LocalizationManager.GetAllLanguages();
        // Returns -1 when the current language is not in the list.
        return allLangs.FindIndex(l => l == cLang);
    }

    public static string GetLangOnIndex(int index)
    {
        return I2.Loc.LocalizationManager.GetAllLanguages()[index];
    }

    public static void SetLangOnIndex(int index)
    {
        I2.Loc.LocalizationManager.CurrentLanguage =
            I2.Loc.LocalizationManager.GetAllLanguages()[index];
    }

    public static string NextLang()
    {
        var cLang = I2.Loc.LocalizationManager.CurrentLanguage;
        var allLangs = I2.Loc.LocalizationManager.GetAllLanguages();
        var curId = allLangs.FindIndex(l => l == cLang);
        // Wraps when the next index would be the last entry or beyond. With four languages, index
        // 1 steps to 2 and index 2 wraps to 0, so stepping never lands on index 3.
        if (curId + 1 >= allLangs.Count - 1)
        {
            // supported lang
            curId = 0;
        }
        else
        {
            curId++;
        }

        cLang = allLangs[curId];
        I2.Loc.LocalizationManager.CurrentLanguage = cLang;

        return cLang;
    }

    public static string PrevLang()
    {
        var cLang = I2.Loc.LocalizationManager.CurrentLanguage;
        var allLangs = I2.Loc.LocalizationManager.GetAllLanguages();
        var curId = allLangs.FindIndex(l => l == cLang);
        if (curId - 1 < 0)
        {
            // supported lang
            curId = allLangs.Count - 1 - 1;
        }
        else
        {
            curId--;
        }

        cLang = allLangs[curId];
        I2.Loc.LocalizationManager.CurrentLanguage = cLang;

        return cLang;
    }

    #endregion
}
