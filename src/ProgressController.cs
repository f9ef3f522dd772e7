/*
 * At game end, posts the result through Games.Post. On failure, it queues the request for offline
 * sending and updates the locally cached progress. It then either reloads the board for a replay,
 * shows an interstitial ad, or loads the map. It also marks the board as played two seconds after
 * Start. Moves are the board's move limit minus the moves left on MovesLeftCounter.
 */
using System.Collections;
using Valvirex.API;
using UnityEngine;

public class ProgressController : MonoBehaviour {
    private void Awake() {
        Singleton<EventManager>.Instance.AddListener<PostGameEvent>(OnPostGameEvent);
    }

    private void Start() {
        StartCoroutine(SavePlayedCrozzle());
    }

    IEnumerator SavePlayedCrozzle() {
        yield return new WaitForSeconds(2);
        GlobalController.SavePlayedCrozzle(CrossSceneDataReceiver.CurrentCrozzleBoard);
        yield return null;
    }

    private int GetMoves() {
        // For example, a limit of 20 with 15 moves left gives 5 moves.
        return CrossSceneDataReceiver.CurrentCrozzleBoard.limits.move -
               Singleton<MovesLeftCounter>.Instance.MovesLeft;
    }

    private int GetScore() {
        int numberOfPieces = CrossSceneDataReceiver.CurrentCrozzleBoard.pieces.Length - 1;
        int starBonus = 1;
        // For example, with 2 pieces and 1 move: numberOfPieces is 1, 3 - 1 - 1 = 1, Min(3, 1) =
        // 1, plus the bonus gives 2, and Max(1, 2) = 2. The result is never below 1.
        return Mathf.Max(1, Mathf.Min(3, 3 - GetMoves() - numberOfPieces) + starBonus);
    }

    void PostGameProgress(bool gameWon) {
        var request = new Games.GameRequest();
        request.crozzle_id = CrossSceneDataReceiver.CurrentCrozzleBoard.crozzle_id.ToString();
        request.duration = 12345;
        request.game_type = 1;
        request.level_id = CrossSceneDataReceiver.LevelID.ToString();
        request.moves = GetMoves();
        if (gameWon)
            request.score = GetScore();
        else
            request.score = 0;
        // The "s" format gives the local time as a sortable yyyy-MM-ddTHH:mm:ss string.
        request.play_time = System.DateTime.Now.ToString("s");
        request.user_id = PlayerData.currentUser.user_id;
        request.records = new Games.Record();

        Games.Post(request,
            gameResp => {
                Debug.Log("Game Sent");
                // On success, the user's gem count is refreshed from the server response.
                PlayerData.currentUser.gems = gameResp.user.gems;
            },
            (errorCode, param, errorMessage) => {
                // The request is queued for offline sending whatever happens to the cached
                // progress below.
                GlobalController.AddPlayedOnOfflineMode(request);

                // save cache progress
                var cachedProgress = GlobalController.LoadCachedProgress();

                // Cached entries are keyed by the crozzle ID and level ID together. An existing
                // entry is replaced only by a higher score, so the best one is kept.
                if (cachedProgress.games.Exists(c => (c.crozzle_id == request.crozzle_id && c.level_id == request.level_id))) {
                    var cachedGame =
                        cachedProgress.games.Find(c =>
                            (c.crozzle_id == request.crozzle_id && c.level_id == request.level_id));

                    // Scores are cached as strings and parsed back here; an equal or lower score
                    // leaves the cached entry and the file untouched.
                    if (int.Parse(cachedGame.score) < request.score) {
                        cachedProgress.games.RemoveAll(c =>
                            (c.crozzle_id == request.crozzle_id && c.level_id == request.level_id));
                        cachedProgress.games.Add(new UserProgress.Game() {
                            crozzle_id = request.crozzle_id,
                            level_id = request.level_id,
                            score = request.score.ToString(),
                            stars = request.score.ToString(),
                            topic_id = CrossSceneDataReceiver.CurrentCrozzleBoard.topic_id.ToString()
                        });
                        GlobalController.SaveCachedProgress(cachedProgress);
                    }
                }
                else {
                    cachedProgress.games.Add(new UserProgress.Game() {
                        crozzle_id = request.crozzle_id,
                        level_id = request.level_id,
                        score = request.score.ToString(),
                        stars = request.score.ToString(),
                        topic_id = CrossSceneDataReceiver.CurrentCrozzleBoard.topic_id.ToString()
                    });
                    GlobalController.SaveCachedProgress(cachedProgress);
                }
            });
    }

    private void OnPostGameEvent(PostGameEvent e) {
        // Posting and finish analytics need a logged-in user, but the navigation below runs either
        // way.
        if (PlayerData.currentUser != null) {
            PostGameProgress(e.GameWon);
            string analyticsResult = e.GameWon ? AnalyticsController.Outcome.PASS : AnalyticsController.Outcome.FAIL;
            AnalyticsController.LogEventLevelFinish(analyticsResult);
        }

        if (e.ShouldReplayLevel) {
            Singleton<GlobalController>.Instance.LoadGame(CrossSceneDataReceiver.CurrentCrozzleBoard);
            AnalyticsController.ReplayedLevel = true;
        }
        else {
            // An interstitial is shown only when one is loaded, the config allows it and the game
            // is not running in the editor; that branch does not load the map here.
            if (Singleton<AdManager>.Instance.IsInterstitialLoaded() && PlayerData.config.ads.maxTimesShown > 0 &&
                !Application.isEditor) {
                Singleton<AdManager>.Instance.ShowInterstitial();
            }
            else {
                Singleton<GlobalController>.Instance.LoadMap();
            }

            AnalyticsController.ReplayedLevel = false;
        }
    }
}
