/*
 * Runs one play session of the board held in CrossSceneDataReceiver. On Start it announces the
 * game, saves the board as recent, takes over the reroll list, starts analytics and music, and
 * routes the back button to Exit. Leaving needs two back presses within backRequestDuration: the
 * first raises BackToMapRequestedEvent and arms ExitConfirmation, and the second spends a life and
 * loads the map. It can also reapply the tile sprite and text colour to every tile in the tiles
 * list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class GameplayController : Singleton<GameplayController> {
    public AudioClip hardTheme;
    public bool ExitConfirmation;
    public UnityAction OnExit;

    public Sprite TileSprite;
    public Color TileColor;
    /// <summary>
    /// Taken from CrossSceneDataReceiver on Start, which is left holding an empty list; it is
    /// handed back only when leaving through Exit.
    /// </summary>
    List<CrozzleBoard> rerollValvirex;
    private float backRequestDuration = 2.5f;
    public List<Tile> tiles = new List<Tile>();

    private void Start() {
        Singleton<EventManager>.Instance.Invoke(new GameStartedEvent(CrossSceneDataReceiver.CurrentCrozzleBoard));
        StartCoroutine(UpdatePlayedValvirex());
        GlobalController.SaveRecentCrozzle(CrossSceneDataReceiver.CurrentCrozzleBoard);
        rerollValvirex = CrossSceneDataReceiver.CurrentRerollValvirex;
        CrossSceneDataReceiver.CurrentRerollValvirex = new List<CrozzleBoard>();
        AnalyticsController.LogEventLevelStart();
        if (CrossSceneDataReceiver.CurrentCrozzleBoard.isHardCrozzle) {
            AudioController.PlayMusic(hardTheme);
        } else {
            AudioController.PlayMusic(CrossSceneDataReceiver.Theme);     
        }

        Singleton<GlobalController>.Instance.OnBackPressed = () => Exit();
    }

    IEnumerator UpdatePlayedValvirex() {
        // If this object is destroyed within the 2 seconds, Unity stops the coroutine and the
        // board is not marked as played.
        yield return new WaitForSeconds(2);
        GlobalController.MarkCrozzleAsPlayed(new List<CrozzleBoard>() {CrossSceneDataReceiver.CurrentCrozzleBoard}, false);
        yield return null;
    }

    void Exit() {
        StartCoroutine(BackToMapCoroutine());
    }

    [ContextMenu("reload")]
    public void Reload() {
        foreach (var tile in tiles) {
            // Expects child 0 of each tile to carry the Image that shows the tile sprite.
            tile.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite = TileSprite;
            tile.text.color = TileColor;
        }
    }

    public void ReloadTileSkin(Sprite tileSprite, Color tileColor) {
        TileColor = tileColor;
        TileSprite = tileSprite;
        foreach (var tile in tiles) {
            tile.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite = tileSprite;
            tile.text.color = tileColor;
        }
    }

    IEnumerator BackToMapCoroutine() {
        if (!ExitConfirmation) {
            Singleton<EventManager>.Instance.Invoke(new BackToMapRequestedEvent());
            ExitConfirmation = true;

            // For example, a second press 1 second after the first leaves the game, while a press
            // at 3 seconds only raises the request again.
            yield return new WaitForSeconds(backRequestDuration);
            ExitConfirmation = false;
        }
        else {
            LivesController.Count--;
            GlobalController.SaveRecentCrozzle(null);
            CrossSceneDataReceiver.CurrentRerollValvirex = rerollValvirex;
            AnalyticsController.LogEventLevelExit();
            if (LivesController.Count == 0) {
                AnalyticsController.LogEventOutOfLives();
            }

            // Reached only on a confirmed exit, after the life is spent, the recent board is
            // cleared and the reroll list is handed back.
            Singleton<GlobalController>.Instance.LoadMap();
        }
    }
}
