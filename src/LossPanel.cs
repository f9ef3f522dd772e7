/*
 * Shows the loss popup on GameLostEvent. It takes a life, plays the loss music, opens, and routes
 * the back key to the back action. Sometimes it also shows a voting bubble; its up, down and close
 * buttons each log a vote with a FAIL outcome and then close the bubble. Retry restarts through
 * PostGameEvent when lives remain, otherwise raises LivesDepletedEvent. The voting schedule is
 * kept in PlayerPrefs under a key shared with WinPanel.
 */
using UnityEngine;
using UnityEngine.UI;

public class LossPanel : PopupPanel {

    [SerializeField]
    private AudioClip gameLostClip;

    [SerializeField]
    private Button retryButton;

    [SerializeField]
    private Button backButton;

    [SerializeField]
    private Button upButton;

    [SerializeField]
    private Button downButton;

    [SerializeField]
    private Button closeVoteBubbleButton;

    [SerializeField]
    private GameObject votingPopup;

    /// <summary>
    /// Flattens level and sublevel into one running level number in VotingShouldAppear.
    /// </summary>
    [SerializeField]
    private int sublevelsInOneLevel = 3;

    private void Awake() {
        Singleton<EventManager>.Instance.AddListener<GameLostEvent>(OnGameLost);

        retryButton.onClick.AddListener(OnRetryButtonClick);
        backButton.onClick.AddListener(OnBackButtonClick);
        closeVoteBubbleButton.onClick.AddListener(OnCloseVoteBubbleButtonClick);
        upButton.onClick.AddListener(OnUpButtonClick);
        downButton.onClick.AddListener(OnDownButtonClick);
    }

    void OnUpButtonClick() {

        AnalyticsController.LogEventVote(AnalyticsController.Vote.UP, AnalyticsController.Outcome.FAIL);
        CloseVoteBubbleButton();
    }

    void OnDownButtonClick() {

        AnalyticsController.LogEventVote(AnalyticsController.Vote.DOWN, AnalyticsController.Outcome.FAIL);
        CloseVoteBubbleButton();
    }

    void OnCloseVoteBubbleButtonClick() {

        AnalyticsController.LogEventVote(AnalyticsController.Vote.SKIPPED, AnalyticsController.Outcome.FAIL);
        CloseVoteBubbleButton();
    }

    /// <summary>
    /// All three vote handlers end here by firing the bubble's Close trigger.
    /// </summary>
    void CloseVoteBubbleButton() {

        Animator votingPop = votingPopup.GetComponent<Animator>();
        votingPop.SetTrigger("Close");
    }

    private void OnRetryButtonClick() {
        ClosePanel();
        // The life was already taken in OnGameLost, so 0 here means the lost game used the last
        // one.
        if(LivesController.Count > 0) {
            Singleton<EventManager>.Instance.Invoke(new PostGameEvent(true, false));
        } else {
            Singleton<EventManager>.Instance.Invoke(new LivesDepletedEvent());
        }
    }    

    private void OnBackButtonClick() {
        ClosePanel();
        Singleton<EventManager>.Instance.Invoke(new PostGameEvent(false, false));
    }

    private void OnGameLost(GameLostEvent e) {
        LivesController.Count--;

        AudioController.PlayMusic(gameLostClip);

        OpenPanel();
        Singleton<GlobalController>.Instance.OverrideOnBackPressed = OnBackButtonClick;

        if (VotingShouldAppear()) {

            Animator votingPop = votingPopup.GetComponent<Animator>();
            votingPop.SetTrigger("Show");

        }

        if (LivesController.Count == 0) {
            AnalyticsController.LogEventOutOfLives();
        }
    }

    /// <summary>
    /// Example with 3 sublevels per level: level 2, sublevel 1 gives 4. If the stored next level is
    /// 4, then 4 - 4 &gt;= 0, so the bubble shows and the next level is set to 6 or 7. Level 1
    /// sublevel 1 never shows it and sets the next level to 4. A missing key reads as 0.
    /// </summary>
    bool VotingShouldAppear() {

        int levelTotalNumber = (CrossSceneDataReceiver.LevelID.level - 1) * sublevelsInOneLevel + CrossSceneDataReceiver.LevelID.sublevel;
        int nextVotingLevel = PlayerPrefs.GetInt(WinPanel.NEXT_VOTING_POPUP_LEVEL);
        bool votingShouldAppear = false;

        if (levelTotalNumber == 1) {//prevent from showing vote bubble on level 1_1
            votingShouldAppear = false;
            PlayerPrefs.SetInt(WinPanel.NEXT_VOTING_POPUP_LEVEL, 4);
        } else if (levelTotalNumber - nextVotingLevel >= 0) {
            votingShouldAppear = true;

            // Integer Random.Range excludes its upper bound, so the gap is 2 or 3 levels.
            int newNextVotingLevel = levelTotalNumber + Random.Range(2, 4);
            PlayerPrefs.SetInt(WinPanel.NEXT_VOTING_POPUP_LEVEL, newNextVotingLevel);
        }

        return votingShouldAppear;
    }
}
