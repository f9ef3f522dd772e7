/*
 * Exposes three inspector-filled lists of key/value pairs as dictionaries: themes, offline boards
 * and reroll boards. The dictionaries are rebuilt whenever inspector values change and again at
 * Start.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class ThemePair
{
    public string Key;
    public GameSkin Value;
}

[System.Serializable]
public class OfflinePair
{
    public string Key;
    public OfflineCrozzleData Value;
}

[System.Serializable]
public class RerollPair
{
    public string Key;
    public RerollValvirexData Value;
}

public class NoResourceLoader : Singleton<NoResourceLoader>
{
    [SerializeField] List<ThemePair> themes;
    [SerializeField] List<OfflinePair> offlineValvirex;
    [SerializeField] List<RerollPair> rerollValvirex;
    public Dictionary<string, GameSkin> Themes;
    public Dictionary<string, OfflineCrozzleData> OfflineValvirex;
    public Dictionary<string, RerollValvirexData> RerollValvirex;

    void OnValidate()
    {
        Validate();
    }
    public void Start()
    {
        Validate();
    }
    /// <summary>
    /// ToDictionary throws on a duplicate or null Key, so each list needs unique, non-null keys.
    /// </summary>
    void Validate()
    {
        Themes = themes.ToDictionary(pair => pair.Key, pair => pair.Value);
        OfflineValvirex = offlineValvirex.ToDictionary(pair => pair.Key, pair => pair.Value);
        RerollValvirex = rerollValvirex.ToDictionary(pair => pair.Key, pair => pair.Value);
    }
}
