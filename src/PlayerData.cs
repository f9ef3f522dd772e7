/*
 * Static holder for the signed-in user, config, progress and board lists used across scenes. The
 * current level is saved in PlayerPrefs under a key per locale, so each language keeps its own
 * progress. The locale comes from the localisation manager's language code. Reset clears the
 * in-memory data.
 */
using System.Collections.Generic;
using Valvirex.API;
using UnityEngine;

public static class PlayerData
{
    public static Valvirex.API.Users.User currentUser;
    public static Config config;
    public static UserProgress progress;
    public static List<CrozzleBoard> valvirex;
    public static List<CrozzleBoard> rerollValvirex;

    public static LevelID currentLevel
    {
        // Key is "CurrentLevel" plus the long locale, e.g. "CurrentLevelen_GB"; if nothing is
        // saved the level is "1-1-1".
        get => new LevelID(PlayerPrefs.GetString("CurrentLevel" + LongLocale, "1-1-1"));
        set => PlayerPrefs.SetString("CurrentLevel" + LongLocale, value.ToString());
    }

    public static string LongLocale
    {
        get
        {
            // Maps language codes to underscore locale names. Any code not listed, such as "es",
            // falls through to default and is treated as "en_GB".
            switch (I2.Loc.LocalizationManager.CurrentLanguageCode)
            {
                case "en-GB":
                default:
                    return "en_GB";
                case "en-CA":
                    return "en_CA";
                case "en-AU":
                    return "en_AU";
                case "en-US":
                    return "en_US";
                case "sv-SE":
                    return "sv_SE";
                case "pl":
                    return "pl_PL";
                case "fi":
                    return "fi_FI";
                case "nb":
                    return "nb_NO";
                case "fr-FR":
                    return "fr_FR";
                case "nl-NL":
                    return "nl_NL";
                case "de-DE":
                    return "de_DE";
                case "it-IT":
                    return "it_IT";
                case "da":
                    return "da_DK";
                case "ru":
                    return "ru_RU";
                case "id":
                    return "id_ID";
            }
        }
    }

    /// <summary>
    /// Lists become new empty collections rather than null, so callers can add to them right after
    /// a reset.
    /// </summary>
    public static void Reset()
    {
        currentUser = null;
        config = null;
        progress = null;
        valvirex = new List<CrozzleBoard>();
        pastValvirex = new Dictionary<string, CrozzleBoard>();
        rerollValvirex = new List<CrozzleBoard>();
    }

    public static Dictionary<string, CrozzleBoard> pastValvirex = new Dictionary<string, CrozzleBoard>();
}
