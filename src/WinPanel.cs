/*
 * Popup shown when a GameWonEvent arrives. It opens the panel, may show an invite bubble or a
 * voting bubble, plays a delayed win sound, records progress in CrossSceneDataReceiver and
 * PlayerData, then advances to the next page. Bubble buttons advance at once, while a timed call
 * advances after two or four seconds; movedToNextPage lets only the first of these through. When
 * the invite and voting bubbles appear depends on level counts and schedules kept in PlayerPrefs.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class WinPanel : PopupPanel {
    private bool votingDidAppear;
    private bool movedToNextPage;
    public const string NEXT_VOTING_POPUP_LEVEL = "NextVotingPopupLevel";
    private const string LastSublevelPopupKey = "LastSublevelPopup";
    [SerializeField]
    private AudioClip audioOnWinPanel;
    [SerializeField]
    private Button inviteFriendButton;
    [SerializeField]
    private Button closeInviteBubbleButton;
    [SerializeField]
    private GameObject crozzyChat;
    [SerializeField]
    private Animator shardsAnimator;
    [SerializeField]
    private int sublevelsInOneLevel = 3;
    [SerializeField]
    private int popupEveryLevels = 10;
    [SerializeField]
    private Button upButton;
    [SerializeField]
    private Button downButton;
    [SerializeField]
    private Button closeVoteBubbleButton;
    [SerializeField]
    private GameObject votingPopup;
    [SerializeField]
    private NativeShare nativeShare;
    private float winSoundDelay = 0.4f;

    #region UnityMessages

    private void Awake() {
        // InviteShouldAppear stores the current sublevel in PlayerPrefs each time it returns true,
        // so this call and the later ones in OnGameWon and MoveToNextPage can each rewrite it.
        if (InviteShouldAppear()) {
            crozzyChat.SetActive(true);
        }

        // Both handlers run on the same event; OnHardLevelWon only updates the cross-scene flags.
        Singleton<EventManager>.Instance.AddListener<GameWonEvent>(OnGameWon);
        Singleton<EventManager>.Instance.AddListener<GameWonEvent>(OnHardLevelWon);
        inviteFriendButton.onClick.AddListener(OnInviteButtonClick);
        closeInviteBubbleButton.onClick.AddListener(OnCloseInviteBubbleButtonClick);
        closeVoteBubbleButton.onClick.AddListener(OnCloseVoteBubbleButtonClick);
        upButton.onClick.AddListener(OnUpButtonClick);
        downButton.onClick.AddListener(OnDownButtonClick);
        votingDidAppear = false;
    }

    /// <summary>
    /// Any vote closes the bubble and advances with no delay, so the timed advance later finds
    /// movedToNextPage already set.
    /// </summary>
    private void OnUpButtonClick() {
        AnalyticsController.LogEventVote(AnalyticsController.Vote.UP, AnalyticsController.Outcome.PASS);
        CloseVoteBubbleButton();
        StartCoroutine(MoveToNextPageDelay(0));
    }

    private void OnDownButtonClick() {
        AnalyticsController.LogEventVote(AnalyticsController.Vote.DOWN, AnalyticsController.Outcome.PASS);
        CloseVoteBubbleButton();
        StartCoroutine(MoveToNextPageDelay(0));
    }

    /// <summary>
    /// Called with 0 from the bubble buttons and with 2 or 4 from MoveToNextPage; the call that
    /// gets through also closes the vote bubble and hides the invite chat.
    /// </summary>
    private IEnumerator MoveToNextPageDelay(int delay) {
        yield return new WaitForSeconds(delay);
        // A bubble closed before the scheduled delay has already moved on; the later call does not.
        if (movedToNextPage) {
            yield break;
        }
        movedToNextPage = true;
        CloseVoteBubbleButton();
        crozzyChat.SetActive(false);
        NextPage(this);
        shardsAnimator.SetTrigger("ShowShards");

    }

    private void MoveToNextPage() {
        // Waits four seconds when voting appeared or an invite is due, otherwise two.
        if (votingDidAppear || InviteShouldAppear()) {
            StartCoroutine(MoveToNextPageDelay(4));
        } else {
            StartCoroutine(MoveToNextPageDelay(2));
        }
    }

    #endregion

    #region Share
    private void OnInviteButtonClick() {
        // Appends a fixed string to the localized invite text and shares a screenshot with it.
        string text = I2.Loc.LocalizationManager.GetTermTranslation("VALVIREX_INVITE_MESSAGE") + "https://share.example/valvirex";
        nativeShare.ShareScreenshotWithText(text, string.Empty, ignoreUI: true);
    }

    private void OnCloseInviteBubbleButtonClick() {
        crozzyChat.SetActive(false);
        StartCoroutine(MoveToNextPageDelay(0));
    }

    private void OnCloseVoteBubbleButtonClick() {
        AnalyticsController.LogEventVote(AnalyticsController.Vote.SKIPPED, AnalyticsController.Outcome.PASS);
        CloseVoteBubbleButton();
        StartCoroutine(MoveToNextPageDelay(0));
    }

    private void CloseVoteBubbleButton() {
        Animator anim = votingPopup.GetComponent<Animator>();
        anim.SetTrigger("Close");
    }


    #endregion

    #region EventSubscription

    private void OnGameWon(GameWonEvent e) {

        OpenPanel();
        // Voting is skipped whenever an invite is due.
        if (!InviteShouldAppear() && VotingShouldAppear()) {
            Animator anim = votingPopup.GetComponent<Animator>();
            anim.SetTrigger("Show");
            votingDidAppear = true;
        }

        MoveToNextPage();
        PlayerData.currentLevel = CrossSceneDataReceiver.LevelID;
        StartCoroutine(DelayedWinSoundCoroutine());
        CrossSceneDataReceiver.PlayerJustWonGame = true;
    }

    private void OnHardLevelWon(GameWonEvent e) {
        // ShowHardLevelPopup mirrors whether the won board is hard, so a normal win clears a flag
        // left by an earlier hard win.
        if (CrossSceneDataReceiver.CurrentCrozzleBoard.isHardCrozzle) {
            CrossSceneDataReceiver.ShowHardLevelPopup = true;

        } else {
            CrossSceneDataReceiver.ShowHardLevelPopup = false;
        }
        CrossSceneDataReceiver.PlayerJustWonGame = true;

    }

    #endregion

    private IEnumerator DelayedWinSoundCoroutine() {
        yield return new WaitForSeconds(winSoundDelay);
        AudioController.PlaySound(audioOnWinPanel);
    }

    private bool InviteShouldAppear() {
        // Counts sublevels across completed levels. With 3 per level and a popup every 10, totals
        // 3, 13 and 23 show the invite, while 5 does not.
        int sublevelTotalNumber = CrossSceneDataReceiver.CompletedLevels * sublevelsInOneLevel + CrossSceneDataReceiver.LevelID.sublevel;
        int lastPopupSublevel = PlayerPrefs.GetInt(LastSublevelPopupKey);

        if (((sublevelTotalNumber != lastPopupSublevel) && (sublevelTotalNumber == sublevelsInOneLevel)) || ((sublevelTotalNumber - sublevelsInOneLevel) % popupEveryLevels == 0)) {
            PlayerPrefs.SetInt(LastSublevelPopupKey, sublevelTotalNumber);
            return true;
        }
        return false;
    }

    private bool VotingShouldAppear() {
        // Level numbers start at 1, so level 2 sublevel 1 gives a total of 4.
        int levelTotalNumber = (CrossSceneDataReceiver.LevelID.level - 1) * sublevelsInOneLevel + CrossSceneDataReceiver.LevelID.sublevel;
        int nextPopupNumber = PlayerPrefs.GetInt(NEXT_VOTING_POPUP_LEVEL);
        bool shouldAppear = false;
        // The first sublevel never shows voting and schedules the first voting popup for total 4.
        if (levelTotalNumber == 1) {
            shouldAppear = false;
            PlayerPrefs.SetInt(NEXT_VOTING_POPUP_LEVEL, 4);
        } else {
            // A missing key reads as 0, so without a schedule a first win at total 2 already shows
            // voting.
            if (levelTotalNumber - nextPopupNumber >= 0) {
                shouldAppear = true;
                // Random.Range with int bounds excludes the upper one, so the next popup comes 2
                // or 3 sublevels later, e.g. total 4 schedules 6 or 7.
                int nextPopupLevel = levelTotalNumber + Random.Range(2, 4);
                PlayerPrefs.SetInt(NEXT_VOTING_POPUP_LEVEL, nextPopupLevel);
            }
        }


        return shouldAppear;
    }
}
