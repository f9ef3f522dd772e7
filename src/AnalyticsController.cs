/*
 * Sends game events and user properties to Firebase Analytics. Each method pairs a fixed event
 * name with parameters read from static game state: level id, board and topics from
 * CrossSceneDataReceiver, gems and locale from PlayerData, lives from LivesController, and pieces
 * and moves from the board and move counter. The static field prevLevel links level events in
 * order. Start, finish and exit each send it as previous_level_id and then overwrite it with the
 * current board's level_id. prevState is set by finish or exit and read by a later topic reroll.
 * CurrentLevelId and CurrentCrozzleId fall back to empty and -1 without a level, while most other
 * events read the board directly.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Firebase.Messaging;
using Firebase.Analytics;

public class AnalyticsController : Singleton<AnalyticsController>
{
    /// <summary>
    /// Event names and parameter keys are the exact strings Firebase records, so editing one sends
    /// data under a different name.
    /// </summary>
    const string BOOSTER_USED_EVENT = "booster_used";
    const string STORE_VISIT_EVENT = "store_visit";
    const string IAP_SUCCESS_EVENT = "iap_success";
    const string IAP_FAIL_EVENT = "iap_fail";
    const string LEVEL_START_EVENT = "level_start";
    const string LEVEL_FINISH_EVENT = "level_finish";
    const string LEVEL_EXIT_EVENT = "level_exit";
    const string CROZZLE_VOTE_EVENT = "crozzle_vote";
    const string OUT_OF_LIVES_EVENT = "out_of_lives";
    const string REWARD_VIDEO_START_EVENT = "reward_video_start";
    const string REWARD_VIDEO_STOP_EVENT = "reward_video_stop";
    const string REWARD_VIDEO_FAIL_EVENT = "reward_video_fail";
    const string REWARD_VIDEO_CLICK_EVENT = "reward_video_click";
    const string APP_LAUNCH_EVENT = "app_launch";
    const string MENU_EVENT = "menu";
    const string CHANGED_LOCALE_EVENT = "changed_locale";
    const string FACEBOOK_LOGIN_EVENT = "facebook_login";
    const string LOOTBOX_OPENED_EVENT = "lootbox_opened";
    const string SHARE_SCREENSHOT_SUCCESS_EVENT = "share_screenshot_success";
    const string SHARE_SCREENSHOT_FAILURE_EVENT = "share_screenshot_failure";
    const string TOPIC_REROLL_EVENT = "topic_reroll";
    /// <summary>
    /// Name of the user property written by SetUserPropertyCurrentTestGroup.
    /// </summary>
    const string CURRENT_TEST_GROUP_USER_PROP = "current_test_group";
    const string BOOSTER = "booster";
    const string PIECES_LEFT_BEFORE = "pieces_left_before";
    const string LEVEL_ID = "level_id";
    const string CROZZLE_ID = "crozzle_id";
    const string GEMS_COUNT = "gems_count";
    const string LIVES_LEFT = "lives_left";
    const string CLICK_PACKAGE = "click_package";
    const string OUTCOME = "outcome";
    const string ORIGIN = "origin";
    const string TYPE = "type";
    const string AMOUNT = "amount";
    const string CURRENCY = "currency";
    const string REASON = "reason";
    const string LOCALE = "locale";
    const string PREV_LEVEL_ID = "previous_level_id";
    const string CURR_LEVEL_ID = "current_level_id";
    const string CURR_LEVEL_SPECIFIC = "current_level_specification";
    const string TOPICS_OFFERED = "topics_offered";
    const string CAT_OFFERED = "category_offered";
    const string TOPIC_PICKED = "topic_picked";
    const string CAT_PICKED = "category_picked";
    const string MOVE_COUNT_START = "move_count_start";
    const string MOVE_COUNT_LEFT = "move_count_left";
    const string PIECES_START = "pieces_start";
    const string PIECES_LEFT = "pieces_left";
    const string REPLAYED_LEVEL = "replayed_level";
    const string VOTE = "vote";
    const string MUSIC = "music";
    const string SOUNDS = "sounds";
    const string PREVIOUS_LOCALE = "previous_locale";
    const string CURRENT_LOCALE = "current_locale";
    const string FACEBOOK_ID = "facebook_id";
    const string LOOTBOX_ID = "lootbox_id";
    const string TOPICS_REPLACED = "topics_replaced";
    const string PREVIOUS_STATE = "previous_state";

    /// <summary>
    /// Starts empty, so the first level start, finish or exit of a run sends an empty
    /// previous_level_id.
    /// </summary>
    static string prevLevel = string.Empty;
    /// <summary>
    /// Empty until a level finish or exit, so a reroll before either sends an empty previous_state.
    /// </summary>
    static string prevState = string.Empty;

    /// <summary>
    /// Values stored in prevState by LogEventLevelFinish and LogEventLevelExit.
    /// </summary>
    public static class State
    {
        public const string LEVEL_QUIT = "level_quit";
        public const string LEVEL_FINISH = "level_finish";
    }

    /// <summary>
    /// Integer values for the vote argument of LogEventVote.
    /// </summary>
    public static class Vote
    {
        public const int UP = 1;
        public const int SKIPPED = 0;
        public const int DOWN = -1;
    }

    /// <summary>
    /// Strings for the outcome arguments of the store, level and vote events.
    /// </summary>
    public static class Outcome
    {
        public const string PASS = "pass";
        public const string FAIL = "fail";
        public const string QUIT = "quit";
        public const string SUCCESS = "success";
    }

    /// <summary>
    /// Strings for the music and sounds arguments of LogEventMenu.
    /// </summary>
    public static class OptionsToggle
    {
        public const string ENABLE = "enable";
        public const string DISABLE = "disable";
    }

    /// <summary>
    /// Strings for the reason arguments of the failure events.
    /// </summary>
    public static class Reason
    {
        public const string ABORTED = "aborted";
        public const string NO_INTERNET = "no_internet";
    }

    /// <summary>
    /// Sent through bool.ToString as "True" or "False" with the level start, finish and exit
    /// events; nothing in this class changes it.
    /// </summary>
    public static bool ReplayedLevel;

    /// <summary>
    /// Passes the id straight to Firebase, so later events are tied to this user.
    /// </summary>
    public static void SetUserId(string userId)
    {
        FirebaseAnalytics.SetUserId(userId);
    }

    public static void LogEventBoosterUsed(string booster)
    {
        // Counts tile groups only when the active scene's name equals SceneName.Game; on any other
        // scene it sends -1 and never touches BoardController.Instance.
        int piecesLeft = SceneManager.GetActiveScene().name.Equals(SceneName.Game) ? BoardController.Instance.TileGroups.Count : -1;

        // Level and board go through the null-checked helpers, so this event can be sent with no
        // level loaded.
        FirebaseAnalytics.LogEvent(BOOSTER_USED_EVENT,
            new Parameter(BOOSTER, booster),
            new Parameter(PIECES_LEFT_BEFORE, piecesLeft),
            new Parameter(LEVEL_ID, CurrentLevelId()),
            new Parameter(CROZZLE_ID, CurrentCrozzleId()),
            new Parameter(GEMS_COUNT, PlayerData.currentUser.gems),
            new Parameter(LIVES_LEFT, LivesController.Count));
    }

    /// <summary>
    /// The origin parameter is the name of whichever scene is active at the moment of the call.
    /// </summary>
    public static void LogEventStoreVisit(string clickPackage, string outcome)
    {
        FirebaseAnalytics.LogEvent(STORE_VISIT_EVENT,
            new Parameter(CLICK_PACKAGE, clickPackage),
            new Parameter(OUTCOME, outcome),
            new Parameter(ORIGIN, SceneManager.GetActiveScene().name));
    }

    /// <summary>
    /// Level and board go through the helpers, so a purchase outside a level sends an empty level
    /// id and crozzle -1.
    /// </summary>
    public static void LogEventIapSuccess(string type, double amount, string currency)
    {
        FirebaseAnalytics.LogEvent(IAP_SUCCESS_EVENT,
            new Parameter(TYPE, type),
            new Parameter(AMOUNT, amount),
            new Parameter(CURRENCY, currency),
            new Parameter(LEVEL_ID, CurrentLevelId()),
            new Parameter(CROZZLE_ID, CurrentCrozzleId()));
    }

    /// <summary>
    /// Same parameters as the success event plus the failure reason.
    /// </summary>
    public static void LogEventIapFail(string type, double amount, string currency, string reason)
    {
        FirebaseAnalytics.LogEvent(IAP_FAIL_EVENT,
            new Parameter(TYPE, type),
            new Parameter(AMOUNT, amount),
            new Parameter(CURRENCY, currency),
            new Parameter(LEVEL_ID, CurrentLevelId()),
            new Parameter(CROZZLE_ID, CurrentCrozzleId()),
            new Parameter(REASON, reason));
    }

    /// <summary>
    /// Reads CurrentCrozzleBoard and LevelID with no null check, so it needs a loaded board.
    /// </summary>
    public static void LogEventLevelStart()
    {
        // The board's isHardCrozzle flag becomes the text "hard" or "normal".
        string currentLevelSpec = CurrentCrozzleBoard().isHardCrozzle ? "hard" : "normal";
        // When no offered-topics list exists, this fixed default text is sent.
        string offeredTopics = "xxx,yyy,zzz";
        if (CrossSceneDataReceiver.CurrentOfferedTopics != null)
        {
            // The offered topics are joined with commas, so a list of "animals" and "food" gives
            // "animals,food".
            offeredTopics = string.Join(",", CrossSceneDataReceiver.CurrentOfferedTopics.ToArray());
        }

        // Both category parameters are always sent as empty strings.
        FirebaseAnalytics.LogEvent(LEVEL_START_EVENT,
            new Parameter(LOCALE, PlayerData.LongLocale),
            new Parameter(PREV_LEVEL_ID, prevLevel),
            new Parameter(CURR_LEVEL_ID, CrossSceneDataReceiver.LevelID.ToString()),
            new Parameter(CURR_LEVEL_SPECIFIC, currentLevelSpec),
            new Parameter(TOPICS_OFFERED, offeredTopics),
            new Parameter(CAT_OFFERED, string.Empty),
            new Parameter(TOPIC_PICKED, CurrentCrozzleBoard().topic),
            new Parameter(CAT_PICKED, string.Empty),
            new Parameter(CROZZLE_ID, CurrentCrozzleBoard().crozzle_id),
            new Parameter(MOVE_COUNT_START, CurrentCrozzleBoard().limits.move),
            new Parameter(PIECES_START, CurrentCrozzleBoard().pieces.Length),
            new Parameter(REPLAYED_LEVEL, ReplayedLevel.ToString()),
            new Parameter(LIVES_LEFT, LivesController.Count));

        // Updated only after the event is logged, so this event reports the level before it.
        // Example: start A, then start B, and B's event sends A's level_id.
        prevLevel = CrossSceneDataReceiver.CurrentCrozzleBoard.level_id;
    }

    /// <summary>
    /// Unlike start and exit, it guards level id, topic, crozzle id, move limit and piece count
    /// against nulls. It still reads MovesLeftCounter.Instance and BoardController.Instance for the
    /// counts left.
    /// </summary>
    public static void LogEventLevelFinish(string outcome)
    {
        string currentLevelSpec = CurrentCrozzleBoard().isHardCrozzle ? "hard" : "normal";
        string offeredTopics = "xxx,yyy,zzz";
        if (CrossSceneDataReceiver.CurrentOfferedTopics != null)
        {
            offeredTopics = string.Join(",", CrossSceneDataReceiver.CurrentOfferedTopics.ToArray());
        }
        // Each fallback keeps the event's parameter set the same: an empty string for text and -1
        // for numbers.
        string currLevelId = CrossSceneDataReceiver.LevelID != null ? CrossSceneDataReceiver.LevelID.ToString() : string.Empty;
        string topicPicked = CurrentCrozzleBoard() != null ? CurrentCrozzleBoard().topic : string.Empty;
        long crozzleId = CurrentCrozzleBoard() != null ? CurrentCrozzleBoard().crozzle_id : -1;
        // Checks limits separately, since a board without limits would otherwise fail on .move.
        int moveCountStart = CurrentCrozzleBoard() != null && CurrentCrozzleBoard().limits != null ? CurrentCrozzleBoard().limits.move : -1;
        int piecesStart = CurrentCrozzleBoard() != null && CurrentCrozzleBoard().pieces != null ? CurrentCrozzleBoard().pieces.Length : -1;

        // Moves and pieces are sent both as the start values from the board and as what is left
        // now, so the two can be compared.
        FirebaseAnalytics.LogEvent(LEVEL_FINISH_EVENT,
            new Parameter(LOCALE, PlayerData.LongLocale),
            new Parameter(PREV_LEVEL_ID, prevLevel),
            new Parameter(CURR_LEVEL_ID, currLevelId),
            new Parameter(CURR_LEVEL_SPECIFIC, currentLevelSpec),
            new Parameter(TOPICS_OFFERED, offeredTopics),
            new Parameter(CAT_OFFERED, string.Empty),
            new Parameter(TOPIC_PICKED, topicPicked),
            new Parameter(CAT_PICKED, string.Empty),
            new Parameter(CROZZLE_ID, crozzleId),
            new Parameter(OUTCOME, outcome),
            new Parameter(MOVE_COUNT_START, moveCountStart),
            new Parameter(MOVE_COUNT_LEFT, MovesLeftCounter.Instance.MovesLeft),
            new Parameter(PIECES_START, piecesStart),
            new Parameter(PIECES_LEFT, BoardController.Instance.TileGroups.Count),
            new Parameter(REPLAYED_LEVEL, ReplayedLevel.ToString()),
            new Parameter(LIVES_LEFT, LivesController.Count));

        // Updated after logging, as in LogEventLevelStart.
        prevLevel = CrossSceneDataReceiver.CurrentCrozzleBoard.level_id;
        // A later topic reroll reports it as previous_state.
        prevState = State.LEVEL_FINISH;
    }

    /// <summary>
    /// Sends the same parameters as the finish event except outcome, and reads the board without
    /// null checks.
    /// </summary>
    public static void LogEventLevelExit()
    {
        string currentLevelSpec = CurrentCrozzleBoard().isHardCrozzle ? "hard" : "normal";
        string offeredTopics = "xxx,yyy,zzz";
        if (CrossSceneDataReceiver.CurrentOfferedTopics != null)
        {
            offeredTopics = string.Join(",", CrossSceneDataReceiver.CurrentOfferedTopics.ToArray());
        }

        FirebaseAnalytics.LogEvent(LEVEL_EXIT_EVENT,
           new Parameter(LOCALE, PlayerData.LongLocale),
           new Parameter(PREV_LEVEL_ID, prevLevel),
            new Parameter(CURR_LEVEL_ID, CrossSceneDataReceiver.LevelID.ToString()),
            new Parameter(CURR_LEVEL_SPECIFIC, currentLevelSpec),
            new Parameter(TOPICS_OFFERED, offeredTopics),
            new Parameter(CAT_OFFERED, string.Empty),
            new Parameter(TOPIC_PICKED, CurrentCrozzleBoard().topic),
            new Parameter(CAT_PICKED, string.Empty),
            new Parameter(CROZZLE_ID, CurrentCrozzleBoard().crozzle_id),
            new Parameter(MOVE_COUNT_START, CurrentCrozzleBoard().limits.move),
            new Parameter(MOVE_COUNT_LEFT, MovesLeftCounter.Instance.MovesLeft),
            new Parameter(PIECES_START, CurrentCrozzleBoard().pieces.Length),
            new Parameter(PIECES_LEFT, BoardController.Instance.TileGroups.Count),
            new Parameter(REPLAYED_LEVEL, ReplayedLevel.ToString()),
            new Parameter(LIVES_LEFT, LivesController.Count));

        prevLevel = CrossSceneDataReceiver.CurrentCrozzleBoard.level_id;
        // A later topic reroll reports it as previous_state.
        prevState = State.LEVEL_QUIT;
    }

    /// <summary>
    /// Sends the vote value alongside the current level id and crozzle id.
    /// </summary>
    public static void LogEventVote(int vote, string outcome)
    {
        FirebaseAnalytics.LogEvent(CROZZLE_VOTE_EVENT,
            new Parameter(VOTE, vote),
            new Parameter(CURR_LEVEL_ID, CrossSceneDataReceiver.LevelID.ToString()),
            new Parameter(CROZZLE_ID, CurrentCrozzleBoard().crozzle_id),
            new Parameter(OUTCOME, outcome));
    }

    /// <summary>
    /// Reads LevelID and the board directly, not through the helpers, so it needs a loaded level.
    /// </summary>
    public static void LogEventOutOfLives()
    {
        FirebaseAnalytics.LogEvent(OUT_OF_LIVES_EVENT,
            new Parameter(LEVEL_ID, CrossSceneDataReceiver.LevelID.ToString()),
            new Parameter(CROZZLE_ID, CurrentCrozzleBoard().crozzle_id),
            new Parameter(TOPIC_PICKED, CurrentCrozzleBoard().topic),
            new Parameter(CAT_PICKED, string.Empty));
    }

    /// <summary>
    /// The four reward video events send the same level, crozzle, gems and lives parameters and
    /// differ only in the event name.
    /// </summary>
    public static void LogEventRewardVideoStart()
    {
        FirebaseAnalytics.LogEvent(REWARD_VIDEO_START_EVENT,
            new Parameter(LEVEL_ID, CrossSceneDataReceiver.LevelID.ToString()),
            new Parameter(CROZZLE_ID, CurrentCrozzleBoard().crozzle_id),
            new Parameter(GEMS_COUNT, PlayerData.currentUser.gems),
            new Parameter(LIVES_LEFT, LivesController.Count));
    }

    public static void LogEventRewardVideoStop()
    {
        FirebaseAnalytics.LogEvent(REWARD_VIDEO_STOP_EVENT,
            new Parameter(LEVEL_ID, CrossSceneDataReceiver.LevelID.ToString()),
            new Parameter(CROZZLE_ID, CurrentCrozzleBoard().crozzle_id),
            new Parameter(GEMS_COUNT, PlayerData.currentUser.gems),
            new Parameter(LIVES_LEFT, LivesController.Count));
    }

    public static void LogEventRewardVideoFail()
    {
        FirebaseAnalytics.LogEvent(REWARD_VIDEO_FAIL_EVENT,
            new Parameter(LEVEL_ID, CrossSceneDataReceiver.LevelID.ToString()),
            new Parameter(CROZZLE_ID, CurrentCrozzleBoard().crozzle_id),
            new Parameter(GEMS_COUNT, PlayerData.currentUser.gems),
            new Parameter(LIVES_LEFT, LivesController.Count));
    }

    public static void LogEventRewardVideoClick()
    {
        FirebaseAnalytics.LogEvent(REWARD_VIDEO_CLICK_EVENT,
            new Parameter(LEVEL_ID, CrossSceneDataReceiver.LevelID.ToString()),
            new Parameter(CROZZLE_ID, CurrentCrozzleBoard().crozzle_id),
            new Parameter(GEMS_COUNT, PlayerData.currentUser.gems),
            new Parameter(LIVES_LEFT, LivesController.Count));
    }

    /// <summary>
    /// Sent with no parameters.
    /// </summary>
    public static void LogEventAppLaunch()
    {
        FirebaseAnalytics.LogEvent(APP_LAUNCH_EVENT);
    }

    /// <summary>
    /// Each argument is expected to be an OptionsToggle value.
    /// </summary>
    public static void LogEventMenu(string musicToggle, string soundsToggle)
    {
        FirebaseAnalytics.LogEvent(MENU_EVENT,
                new Parameter(MUSIC, musicToggle),
                new Parameter(SOUNDS, soundsToggle));
    }

    /// <summary>
    /// Both locales come from the caller; nothing here reads PlayerData.
    /// </summary>
    public static void LogEventChangedLocale(string prevLocale, string currLocale)
    {
        FirebaseAnalytics.LogEvent(CHANGED_LOCALE_EVENT,
            new Parameter(PREVIOUS_LOCALE, prevLocale),
            new Parameter(CURRENT_LOCALE, currLocale));
    }

    /// <summary>
    /// Uses the overload that takes one parameter name and a string value instead of a Parameter
    /// array.
    /// </summary>
    public static void LogEventFacebookLogin(string facebookId)
    {
        FirebaseAnalytics.LogEvent(FACEBOOK_LOGIN_EVENT, FACEBOOK_ID, facebookId);
    }

    /// <summary>
    /// The level id goes under the current_level_id key, through the helper, so it is empty outside
    /// a level.
    /// </summary>
    public static void LogEventLootBoxOpened(string lootboxId)
    {
        FirebaseAnalytics.LogEvent(LOOTBOX_OPENED_EVENT,
            new Parameter(LOOTBOX_ID, lootboxId),
            new Parameter(CURR_LEVEL_ID, CurrentLevelId()));
    }

    /// <summary>
    /// The share events send the same level, crozzle, gems and lives values as the reward video
    /// events.
    /// </summary>
    public static void LogEventShareScreenshotSuccess()
    {
        FirebaseAnalytics.LogEvent(SHARE_SCREENSHOT_SUCCESS_EVENT,
            new Parameter(LEVEL_ID, CrossSceneDataReceiver.LevelID.ToString()),
            new Parameter(CROZZLE_ID, CurrentCrozzleBoard().crozzle_id),
            new Parameter(GEMS_COUNT, PlayerData.currentUser.gems),
            new Parameter(LIVES_LEFT, LivesController.Count));
    }

    public static void LogEventShareScreenshotFailure(string reason)
    {
        FirebaseAnalytics.LogEvent(SHARE_SCREENSHOT_FAILURE_EVENT,
            new Parameter(LEVEL_ID, CrossSceneDataReceiver.LevelID.ToString()),
            new Parameter(CROZZLE_ID, CurrentCrozzleBoard().crozzle_id),
            new Parameter(GEMS_COUNT, PlayerData.currentUser.gems),
            new Parameter(LIVES_LEFT, LivesController.Count),
            new Parameter(REASON, reason));
    }

    /// <summary>
    /// Reads CurrentOfferedTopics and CurrentRerollValvirex without null checks, so both lists must
    /// exist. Example: replacing "animals" and "food" with new offers sends topics_replaced
    /// "animals,food", and previous_state is "level_finish" if the last level ended in a finish.
    /// </summary>
    public static void LogEventTopicReroll()
    {
        string offeredTopics = string.Join(",", CrossSceneDataReceiver.CurrentOfferedTopics.ToArray());
        FirebaseAnalytics.LogEvent(TOPIC_REROLL_EVENT,
            new Parameter(TOPICS_REPLACED, GetReplacedTopics()),
            new Parameter(TOPICS_OFFERED, offeredTopics),
            new Parameter(CURR_LEVEL_ID, CrossSceneDataReceiver.LevelID.ToString()),
            new Parameter(PREVIOUS_STATE, prevState),
            new Parameter(GEMS_COUNT, PlayerData.currentUser.gems),
            new Parameter(LIVES_LEFT, LivesController.Count));
    }

    public static void SetUserPropertyCurrentTestGroup(string abTestId, bool isInAbTest)
    {
        // Concatenating the bool gives "True" or "False", so an id "t1" in the test is stored as
        // "t1: True".
        FirebaseAnalytics.SetUserProperty(CURRENT_TEST_GROUP_USER_PROP, abTestId + ": " + isInAbTest);
    }

    /// <summary>
    /// Level and board of the events that can also come from the map, before any level was played
    /// in this run; empty and -1 then, as in LogEventLevelFinish.
    /// </summary>
    private static string CurrentLevelId()
    {
        return CrossSceneDataReceiver.LevelID != null ? CrossSceneDataReceiver.LevelID.ToString() : string.Empty;
    }

    /// <summary>
    /// Returns -1 when no board is loaded.
    /// </summary>
    private static long CurrentCrozzleId()
    {
        return CurrentCrozzleBoard() != null ? CurrentCrozzleBoard().crozzle_id : -1;
    }

    /// <summary>
    /// Every board read in this class goes through here, so each read sees the value
    /// CrossSceneDataReceiver holds at that moment.
    /// </summary>
    private static CrozzleBoard CurrentCrozzleBoard()
    {
        return CrossSceneDataReceiver.CurrentCrozzleBoard;
    }

    /// <summary>
    /// Joins the topic of each board in CurrentRerollValvirex with commas. An empty list gives an
    /// empty string.
    /// </summary>
    private static string GetReplacedTopics()
    {
        var replacedTopicsList = new System.Collections.Generic.List<string>();
        foreach (var board in CrossSceneDataReceiver.CurrentRerollValvirex)
        {
            replacedTopicsList.Add(board.topic);
        }

        return string.Join(",", replacedTopicsList.ToArray());
    }
}
