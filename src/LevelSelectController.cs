/*
 * Drives the level-select panel for one map level. SetUp takes a LevelUI, fills any empty board
 * list from the offline boards for the player's locale, and publishes map and star data to
 * CrossSceneDataReceiver. It then configures three LevelSelectButtons from saved progress, from
 * cached or fetched boards, or from the board played most recently. Clicking a level that is not
 * started opens a sub-level view that offers three boards; picking one loads it and saves the
 * other two as reroll boards. UpdateViewWithReroll puts cached reroll boards in their place, while
 * Open and Back drive the animator and the global back-button override.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valvirex.API;
using UnityEngine;

public class LevelSelectController : MonoBehaviour {

	public ImageSpriteSwapper[] Stars;
	public LevelSelectButton[] Levels;
	public LevelSelectButton[] SubLevels;
	public GameObject SubLevelPanel;
	public Animator Animator;
    /// <summary>
    /// This is true while the sub-level view is shown; Back reads it to decide between returning to
    /// the level panel and closing the panel.
    /// </summary>
    public bool SubLevelsOpen = false;
    public bool HardLevelLoaded = false;
    public ImageSpriteSwapper Background; 
    public TextColorSwapper BackgroundText;
    public NoCrozzlePanel NoCrozzlePanel;
    public UnityEngine.UI.Button RerollButton;
    /// <summary>
    /// Only UpdateViewWithReroll sets this, and nothing in this class clears it. Once it is true,
    /// SetUp no longer shows the recent board as started, and level clicks go straight to the
    /// reroll view.
    /// </summary>
    private bool isReroll = false;

    public void Open() {
		Animator.SetBool("OneWay", true);
		Animator.SetTrigger("OpenPanel");
		// Registers Back as the global back handler; Back clears the handler when the panel
		// closes.
		Singleton<GlobalController>.Instance.OverrideOnBackPressed = Back;
	}

	public void Back() {
        if (SubLevelsOpen) {
            Animator.SetTrigger("BackToPanel");
            SubLevelsOpen = false;
            RerollButton.gameObject.SetActive(false);
        } else {
            Animator.SetBool("OneWay", false);
            Animator.SetTrigger("ClosePanel");
            Singleton<GlobalController>.Instance.OverrideOnBackPressed = null;
        }
	}
        
    public void SetUp(LevelUI level) {
        List<CrozzleBoard>[] valvirex = level.ValvirexBoards;

        List<CrozzleBoard> offlineValvirex = null;
        // NOTE: this will make sure that the valvirex are always able to load
        foreach (var boards in valvirex)
        {
            // The sub-level number is the list's position plus one, so the lists map to sub-levels
            // 1, 2 and 3. The id string is what offline boards are matched against.
            LevelID id = new LevelID(level.ID.map, level.ID.level, Array.IndexOf(valvirex, boards) + 1);

            if (boards.Count == 0){
                // Make sure it will not fetch the offlineValvirex in this function multiple times when valvirex.Count == 0
                if(offlineValvirex == null){
                    offlineValvirex = Singleton<NoResourceLoader>.Instance.OfflineValvirex[PlayerData.LongLocale].valvirex;
                }

                // Fetch from offline valvirex
                valvirex[Array.IndexOf(valvirex, boards)].AddRange(
                    offlineValvirex.Where(board =>{
                        // Only offline boards whose level_id equals this sub-level's id string are
                        // added, so a list can stay empty when none match.
                        return board.level_id == id.ToString();
                    })
                );
            }
        }

        MapController map = level.GetComponentInParent<MapController>();
        CrossSceneDataReceiver.CurrentSkin = map.MapSkin;
        CrossSceneDataReceiver.Theme = map.MapSkin.Theme;
        CrossSceneDataReceiver.CompletedLevels = map.CompletedLevels;
        // The star count is truncated, so 2.7 stars is stored as 2.
        CrossSceneDataReceiver.StarAmount = (int)level.Stars;

        // Only the first level starts unlocked, and SetRibbon(0) hides every ribbon. SetHard runs
        // before SetUnlocked because SetUnlocked picks the star background from the hard flag; a
        // level without boards keeps its previous hard flag.
        for (int i = 0; i < 3; i++) {
			if(valvirex [i].Count > 0) {
				Levels [i].SetHard (valvirex[i][0].isHardCrozzle);
			}
			Levels [i].SetUnlocked (i < 1);
			Levels [i].SetRibbon (0);
		}

        HardLevelLoaded = level.Hard;
        Background.Set(HardLevelLoaded);
        BackgroundText.Set(HardLevelLoaded);
        // A level with three or more stars puts the locked override on the background and its
        // text.
        BackgroundText.Lock(level.Stars >= 3f);
        BackgroundText.GetComponent<TMPro.TextMeshProUGUI>().text = level.LevelNumber.ToString();
        Background.Lock(level.Stars >= 3f);
        for (int a = 0; a < 3; a++){
            // The loop variable is copied because the click handlers and the fetch callback
            // capture it; capturing a directly would give every closure its final value, 3.
            int index = a;
            Stars[index].Set(false);
            CrozzleBoard currentCrozzle = null;
            foreach(CrozzleBoard crozzle in valvirex[index]){
                // Finds the board in this list that equals the most recently played board, calling
                // LoadRecentCrozzle once for each board it compares.
                if(crozzle.Equals(GlobalController.LoadRecentCrozzle())){
                    currentCrozzle = crozzle;
                }
            }

            // Saved progress belongs to this sub-level when its level_id parses to the same
            // LevelID as level.ID at sub-level index+1.
            Valvirex.API.UserProgress.Game gameLevel = PlayerData.progress.games.FirstOrDefault(game => { return new LevelID(game.level_id).Equals(level.ID.SetSubLevel(index+1)); });

            if(gameLevel != null){
                // A board cached in pastValvirex is shown at once. Otherwise it is fetched by
                // crozzle_id and the button is filled in only when the response arrives. If
                // started is still false, the not-started click handler below is installed
                // meanwhile, and SetStarted in the callback later replaces it.
                PlayerData.pastValvirex.TryGetValue(gameLevel.crozzle_id, out var cachedCrozzle);
                
                if(cachedCrozzle != null){
                    // The stars value is a string that int.Parse reads, throwing on text that is
                    // not a number; any positive count marks the level completed.
                    Stars[index].Set(int.Parse(gameLevel.stars) > 0);
                    Levels[index].SetStarted(true, level.ID.SetSubLevel(index + 1), cachedCrozzle);
                    Levels[index].SetCompleted(int.Parse(gameLevel.stars) > 0);
                    Levels[index].SetRibbon(cachedCrozzle.display_level);
                    if(int.Parse(gameLevel.stars) > 0 && Levels.Length > index+1){Levels[index+1].SetUnlocked(true);} // if we have a star, the level is completed, so we unlock the next one
                }else{
                    Valvirex.API.Valvirex.Get(gameLevel.crozzle_id,
                    response => {
                        Stars[index].Set(int.Parse(gameLevel.stars) > 0);
                        Levels[index].SetStarted(true, level.ID.SetSubLevel(index + 1), response.crozzle);
                        Levels[index].SetCompleted(int.Parse(gameLevel.stars) > 0);
                        Levels[index].SetRibbon(response.crozzle.display_level);
                        if(int.Parse(gameLevel.stars) > 0 && Levels.Length > index+1){Levels[index+1].SetUnlocked(true);} // if we have a star, the level is completed, so we unlock the next one
                    });
                }
            }else if(currentCrozzle != null && !isReroll){
                Stars[index].Set(false);
                Levels[index].SetStarted(true, level.ID.SetSubLevel(index + 1), currentCrozzle);
                Levels[index].SetCompleted(false);
                Levels[index].SetRibbon(currentCrozzle.display_level);
            }else{
                Levels[index].SetStarted(false);
                Levels[index].SetCompleted(false);
            }

            // When no sub-level has any board, even after the offline fill, the no-board panel
            // opens. SetUp then returns without calling Open, so the level-select panel never
            // opens; the check stops at the first level that is not started.
            if(valvirex[0].Count == 0 && valvirex[1].Count == 0 && valvirex[2].Count == 0 && !Levels[index].started){
                NoCrozzlePanel.OpenPanel();
                return;
            }

            if (!Levels[index].started)
            {
                Levels[index].SetOnClick(() =>
                {
                    // IsHard later reads this index.
                    GlobalController.LatestPlayedSubIndex = index;
                    CrossSceneDataReceiver.LevelID = level.ID.SetSubLevel(index + 1);

                    List<CrozzleBoard> discardedValvirex = new List<CrozzleBoard>();

                    // saving so we can go back when changing language from level select menu, then change back
                    CrossSceneDataReceiver.CurrentOfferedTopics = new List<string>();
                    // Three boards are read from this sub-level's list, so a list with fewer than
                    // three throws an out-of-range exception.
                    for(int i = 0; i < 3; i++){
                        CrossSceneDataReceiver.CurrentOfferedTopics.Add(valvirex[index][i].topic);
                    }
                    
                    Animator.SetTrigger("SelectLevel");
                    SubLevelsOpen = true;

                    // A non-empty cached reroll list also switches to reroll mode, even when
                    // isReroll is false; the reroll button is then hidden.
                    if(isReroll || (CrossSceneDataReceiver.CurrentRerollValvirex != null && CrossSceneDataReceiver.CurrentRerollValvirex.Count != 0)){
                        UpdateViewWithReroll(CrossSceneDataReceiver.CurrentRerollValvirex);
                        RerollButton.gameObject.SetActive(false);
                    }else{

                        // This statement tells the player if the reroll button is here or not
                        if(PlayerData.LongLocale.Equals("en_GB") || PlayerData.LongLocale.Equals("sv_SE")){
                            RerollButton.gameObject.SetActive(true);
                        }

                        SubLevels[0].SetRibbon(valvirex[index][0].display_level);
                        SubLevels[0].GetComponentInChildren<TMPro.TextMeshProUGUI>().text = valvirex[index][0].topic.ToUpper();
                        // Each choice loads its board and saves the two it skipped as the reroll
                        // cache; picking board 1, for example, saves boards 0 and 2. The discarded
                        // list is created once per level click and is shared by all three
                        // handlers.
                        SubLevels[0].SetOnClick(() =>
                        {
                            Singleton<GlobalController>.Instance.LoadGame(valvirex[index][0]);
                            discardedValvirex.Add(valvirex[index][1]);
                            discardedValvirex.Add(valvirex[index][2]);
                            GlobalController.SaveCachedRerollValvirex(discardedValvirex);
                        });

                        SubLevels[1].SetRibbon(valvirex[index][1].display_level);
                        SubLevels[1].GetComponentInChildren<TMPro.TextMeshProUGUI>().text = valvirex[index][1].topic.ToUpper();
                        SubLevels[1].SetOnClick(() =>{
                            Singleton<GlobalController>.Instance.LoadGame(valvirex[index][1]);
                            discardedValvirex.Add(valvirex[index][0]);
                            discardedValvirex.Add(valvirex[index][2]);
                            GlobalController.SaveCachedRerollValvirex(discardedValvirex);
                        });

                        SubLevels[2].SetRibbon(valvirex[index][2].display_level);
                        SubLevels[2].GetComponentInChildren<TMPro.TextMeshProUGUI>().text = valvirex[index][2].topic.ToUpper();
                        SubLevels[2].SetOnClick(() =>{
                            Singleton<GlobalController>.Instance.LoadGame(valvirex[index][2]);
                            discardedValvirex.Add(valvirex[index][0]);
                            discardedValvirex.Add(valvirex[index][1]);
                            GlobalController.SaveCachedRerollValvirex(discardedValvirex);
                        });
                    }
                });
            }
        }

        Open();
    }
    
    /// <summary>
    /// A non-empty list needs at least three boards. An empty list returns early, leaving the view
    /// and isReroll unchanged.
    /// </summary>
    public void UpdateViewWithReroll(List<CrozzleBoard> rerollValvirex){
        // Invalid input will break the reroll logic
        if(rerollValvirex.Count == 0){
            // Go back to standard mode
            return;
        }
        // Storing the list here makes later level clicks in SetUp enter reroll mode.
        CrossSceneDataReceiver.CurrentRerollValvirex = rerollValvirex;
        isReroll = true;
        SubLevels[0].SetRibbon(rerollValvirex[0].display_level);
        SubLevels[0].GetComponentInChildren<TMPro.TextMeshProUGUI>().text = rerollValvirex[0].topic.ToUpper();
        // Choosing a reroll board loads it and removes it from the saved reroll cache.
        // PlayerData.rerollValvirex is then reloaded from that cache, so the two stay in step.
        SubLevels[0].SetOnClick(() =>
        {
            Singleton<GlobalController>.Instance.LoadGame(rerollValvirex[0]);
            GlobalController.RemoveFromCachedRerollValvirex(rerollValvirex[0]);
            PlayerData.rerollValvirex = GlobalController.LoadCachedRerollValvirex();
        });

        SubLevels[1].SetRibbon(rerollValvirex[1].display_level);
        SubLevels[1].GetComponentInChildren<TMPro.TextMeshProUGUI>().text = rerollValvirex[1].topic.ToUpper();
        SubLevels[1].SetOnClick(() =>{
            Singleton<GlobalController>.Instance.LoadGame(rerollValvirex[1]);
            GlobalController.RemoveFromCachedRerollValvirex(rerollValvirex[1]);
            PlayerData.rerollValvirex = GlobalController.LoadCachedRerollValvirex();
        });

        SubLevels[2].SetRibbon(rerollValvirex[2].display_level);
        SubLevels[2].GetComponentInChildren<TMPro.TextMeshProUGUI>().text = rerollValvirex[2].topic.ToUpper();
        SubLevels[2].SetOnClick(() =>{
            Singleton<GlobalController>.Instance.LoadGame(rerollValvirex[2]);
            GlobalController.RemoveFromCachedRerollValvirex(rerollValvirex[2]);
            PlayerData.rerollValvirex = GlobalController.LoadCachedRerollValvirex();
        });
    }

    /// <summary>
    /// Uses the sub-level index saved by the most recent level click; before any click it uses
    /// whatever value LatestPlayedSubIndex already holds.
    /// </summary>
    public bool IsHard() {
        return Levels[GlobalController.LatestPlayedSubIndex].GetHard();
    }
}
