/*
 * Drives one map of level buttons from the loaded boards and the player's saved games.
 * LoadDataIntoUI keys each LevelUI child by its map-level text, hands it its boards, counts a star
 * per won game, decides which levels are current, unlocked or completed, points at the current one
 * and can ask MapTheme to load the next map. It also builds the loot-box lookup. SetSelector and
 * SetLootBoxSelector read those lookups, so LoadDataIntoUI has to run before them, as PrepareMap
 * and MapTheme do.
 */
using Valvirex.API;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MapController : MonoBehaviour {
    public int id;
    public Dictionary<string, LevelUI> levels;
    public Dictionary<string, LootBoxUI> LootBoxes;

    [Header("Gold")]
    public Sprite CompletedSprite;
    public Sprite CompletedSpriteHard;
    public Color CompletedTextColor;
    public Color CompletedHardTextColor;

    [Header("Current")]
    public Sprite CurrentSprite;
    public Sprite CurrentSpriteHard;
    public Color CurrentTextColor;
    public Color CurrentHardTextColor;

    [Header("Gray")]
    public Sprite LockedSprite;
    public Sprite LockedSpriteHard;
    public Color LockedTextColor;
    public Color LockedHardTextColor;

    public GameObject PrefabToCopy;
    public int StartOffset;

    [Header("Runtime")]
    public int CompletedLevels;

    [HideInInspector]
    public GameSkin MapSkin;

    public AudioClip GameTheme;

    public GameObject RedEyesPrefab;

    /// <summary>
    /// Reads the levels lookup, which stays null until LoadDataIntoUI has built it.
    /// </summary>
    public int LevelCount {
        get {
            return levels.Count;
        }
    }

    [ContextMenu("setFrom0")]
    public void SetIDFromZero() {
        // Starts at child 1, so child 0 is skipped, and sets each level number to its child index.
        for (int i = 1; i < transform.childCount; i++) {
            Transform current = transform.GetChild(i);

            LevelUI ui = current.GetComponent<LevelUI>();

            if (ui == null) continue;

            ui.ID.level = i;
        }
    }

    public void PrepareMap(LevelSelectController selector) {
        LoadDataIntoUI(PlayerData.valvirex, PlayerData.progress.games);
        SetSelector(selector);
    }

    public void SetSkin(GameSkin skin) {
        this.MapSkin = skin;
    }

    public void LoadDataIntoUI(List<CrozzleBoard> valvirex, List<Valvirex.API.UserProgress.Game> progress) {
        // Keys are like "01-02" from map and level; two buttons with the same map and level make
        // ToDictionary throw.
        levels = GetComponentsInChildren<LevelUI>().ToDictionary(ui => {
            return ui.ID.ToStringWithoutSub();
        });

        foreach (CrozzleBoard board in valvirex) {

            // A board's level_id carries the sublevel too, so "01-02-03" loads the board into
            // button "01-02" as its sublevel 3.
            LevelID levelID = new LevelID(
                board.level_id.Split('-').Select(int.Parse).ToArray()
            );

            if (levels.ContainsKey(levelID.ToStringWithoutSub())) {
                levels[levelID.ToStringWithoutSub()].LoadData(board, levelID.sublevel);
            }

        }

        LevelUI previousLevel = new LevelUI();

        foreach (Valvirex.API.UserProgress.Game game in progress) {

            if (game.level_id == null) continue;

            LevelID gameLevelID = new LevelID(
                    game.level_id.Split('-').Select(int.Parse).ToArray()
                );

            // Each saved game with a positive score on a known level adds one star, so winning all
            // three sublevels of a level gives it 3 stars.
            if (levels.ContainsKey(gameLevelID.ToStringWithoutSub()) && int.Parse(game.score) > 0) {
                levels[gameLevelID.ToStringWithoutSub()].Stars += 1;
            }

        }

        // While fewer than three saved games belong to this map, its first level is made current;
        // this expects a button with level 1 to exist for the map, or the lookup throws.
        if (progress.Count(game => new LevelID(game.level_id).map == id) < 3) {
            levels[new LevelID(id, 1).ToStringWithoutSub()].Current = true;
        }

        foreach (KeyValuePair<string, LevelUI> item in levels) {
            // A level becomes current when the one before it in iteration has 3 or more stars and
            // it has fewer than 3.
            if (((previousLevel == null) && (item.Value.Stars < 3)) || ((previousLevel.Stars >= 3) && item.Value.Stars < 3)) {
                item.Value.Current = true;
            }

            // Only levels with at least one star or marked current are unlocked.
            item.Value.Unlocked = (item.Value.Stars > 0 || item.Value.Current);
            
            bool done = item.Value.ReloadProgress(LockedSprite, LockedSpriteHard, CompletedSprite, CompletedSpriteHard, CurrentSprite, CurrentSpriteHard, LockedTextColor, LockedHardTextColor, CompletedTextColor, CompletedHardTextColor, CurrentTextColor, CurrentHardTextColor, this.RedEyesPrefab);

            // CompletedLevels is added to here without being reset first, so it builds on its
            // Inspector value.
            if (done) CompletedLevels++;

            if (item.Value.ValvirexBoards.Length == 0)
                item.Value.gameObject.SetActive(false);

            previousLevel = item.Value;
        }

        // previousLevel now holds the last level iterated. If the player's current map is past
        // this map, every level is forced to 3 stars, unlocked and not current.
        if (CompletedLevels <= LevelCount && PlayerData.currentLevel.map > previousLevel.ID.map) {
            foreach (KeyValuePair<string, LevelUI> item in levels) {
                item.Value.Unlocked = true;
                item.Value.Current = false;
                item.Value.Stars = 3;
                bool done = item.Value.ReloadProgress(LockedSprite, LockedSpriteHard, CompletedSprite, CompletedSpriteHard, CurrentSprite, CurrentSpriteHard, LockedTextColor, LockedHardTextColor, CompletedTextColor, CompletedHardTextColor, CurrentTextColor, CurrentHardTextColor, this.RedEyesPrefab);

                if (done) CompletedLevels++;
            }
        } else if (CompletedLevels <= LevelCount && PlayerData.currentLevel.map == previousLevel.ID.map) {
            foreach (KeyValuePair<string, LevelUI> item in levels) {
                // On the player's own map, only levels before the current level that lack 3 stars
                // are forced to completed.
                if (item.Value.ID.level < PlayerData.currentLevel.level && item.Value.Stars != 3) {
                    item.Value.Unlocked = true;
                    item.Value.Current = false;
                    item.Value.Stars = 3;
                    bool done = item.Value.ReloadProgress(LockedSprite, LockedSpriteHard, CompletedSprite, CompletedSpriteHard, CurrentSprite, CurrentSpriteHard, LockedTextColor, LockedHardTextColor, CompletedTextColor, CompletedHardTextColor, CurrentTextColor, CurrentHardTextColor, this.RedEyesPrefab);

                    if (done) CompletedLevels++;
                }
            }
        }

        // Every current level gets the pointer in turn, so the last one iterated keeps it; it
        // opens itself only right after a win and once it has a star.
        foreach (KeyValuePair<string, LevelUI> item in levels) {
            if (item.Value.Current) {
                Singleton<PointerUI>.Instance.SetPointer(item.Value);

                if (item.Value.Stars >= 1 && CrossSceneDataReceiver.PlayerJustWonGame) {
                    StartCoroutine(item.Value.RemoteOpen());
                }
            }
        }

        // Once every level is completed on the player's current map, the next map is loaded.
        if (CompletedLevels >= LevelCount && PlayerData.currentLevel.map == previousLevel.ID.map) {
            Singleton<MapTheme>.Instance.LoadNext();
        }

        LootBoxes = GetComponentsInChildren<LootBoxUI>().ToDictionary(ui => {
            return string.Empty + ui.ID;
        });
    }

    public void SetSelector(LevelSelectController selector) {
        foreach (KeyValuePair<string, LevelUI> item in levels) {
            Button.ButtonClickedEvent buttonClickedEvent = new Button.ButtonClickedEvent();

            // The listener closes over this copy of the pair, so each button passes its own
            // LevelUI.
            KeyValuePair<string, LevelUI> ui = item;

            buttonClickedEvent.AddListener(() => {
                OnLevelUIClick(ui.Value, selector);
            });

            item.Value.OnClick = buttonClickedEvent;
        }
    }

    public void SetLootBoxSelector() {
        foreach (KeyValuePair<string, LootBoxUI> item in LootBoxes) {
            Button.ButtonClickedEvent buttonClickedEvent = new Button.ButtonClickedEvent();

            // Boxes the player has already opened are hidden; offline progress from the cache may
            // have no user.
            if (PlayerData.progress.user?.OpenedBoxes?.Contains(item.Value.ID) == true) {
                item.Value.gameObject.SetActive(false);
            }

            item.Value.OnClick = buttonClickedEvent;
        }
    }

    private void OnLevelUIClick(LevelUI level, LevelSelectController selector) {
        // With no lives left, a LivesDepletedEvent is raised instead of opening the level
        // selector.
        if (LivesController.Count > 0) {
            selector.SetUp(level);
        } else
            Singleton<EventManager>.Instance.Invoke(new LivesDepletedEvent());
    }
}
