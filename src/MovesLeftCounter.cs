/*
 * Tracks the moves left in a game. The count is set from the board's move limit on
 * GameStartedEvent, reduced by one per invalid move, and raised by bought moves. Each change
 * refreshes the number and, on non-hard boards, a bar whose width is MovesLeft / startMoves.
 * Reaching zero raises OutOfMovesEvent, which opens the buy-moves popup.
 */
using UnityEngine;
using TMPro;

public class MovesLeftCounter : Singleton<MovesLeftCounter> {
    private static readonly string InvalidMoveAnimatorTriggerName = "InvalidMove";

    [SerializeField]
    private AudioClip invalidMoveClip;

    [SerializeField]
    TextMeshProUGUI text;

    [SerializeField]
    Animator animator;

    [SerializeField]
    RectTransform bar;

    /// <summary>
    /// Move limit at game start; it is the bar's full width.
    /// </summary>
    int startMoves;

    public int MovesLeft { get; private set; }

    private void Awake() {
        Singleton<EventManager>.Instance.AddListener<GameStartedEvent>(OnGameStarted);
        Singleton<EventManager>.Instance.AddListener<InvalidMoveExecutedEvent>(OnInvalidMoveExecuted);
        Singleton<EventManager>.Instance.AddListener<MovesBoughtEvent>(OnMovesBought);
    }

    private void CheckLossConditions() {
        // Only exactly zero triggers this, and moves are only taken while above zero, so each drop
        // to zero fires the event once.
        if(MovesLeft == 0) {
            Singleton<EventManager>.Instance.Invoke(new OutOfMovesEvent());
        }
    }

    private void UpdateCounter() {
        text.text = MovesLeft.ToString();
    }

    private void UpdateBar() {
        if (CrossSceneDataReceiver.CurrentCrozzleBoard.isHardCrozzle) return;

        // For example, 3 of 12 moves left gives 0.25, so the bar's right anchor sits at a quarter
        // of the width.
        float fill = (float)MovesLeft / startMoves;
        bar.anchorMax = new Vector2(fill, 1f);
    }

    private void OnGameStarted(GameStartedEvent e) {
        startMoves = e.CrozzleBoard.limits.move;
        MovesLeft = startMoves;
        text.text = MovesLeft.ToString();

        // Hard boards set the animator's Hard flag, pin the text's parent to top centre, and hide
        // the first two children. UpdateBar skips them.
        if (CrossSceneDataReceiver.CurrentCrozzleBoard.isHardCrozzle) {
            animator.SetBool("Hard", true);

            RectTransform textTransform = text.transform.parent.GetComponent<RectTransform>();
            textTransform.pivot = textTransform.anchorMin = textTransform.anchorMax = new Vector2(.5f, 1f);
            textTransform.anchoredPosition = Vector2.zero;

            transform.GetChild(0).gameObject.SetActive(false);
            transform.GetChild(1).gameObject.SetActive(false);

        }
    }

    private void OnInvalidMoveExecuted(InvalidMoveExecutedEvent e) {
        // The guard stops the counter from going below zero and stops repeated OutOfMovesEvent.
        if(MovesLeft > 0) {
            AudioController.PlaySound(invalidMoveClip);
            MovesLeft--;
            UpdateCounter();
            animator.SetTrigger(InvalidMoveAnimatorTriggerName);
            UpdateBar();
            CheckLossConditions();
        }
    }

    /// <summary>
    /// Logs the booster use and adds e.Count moves. No loss check is needed, since the count only
    /// grows here.
    /// </summary>
    private void OnMovesBought(MovesBoughtEvent e) {
        AnalyticsController.LogEventBoosterUsed("extra_moves");
        MovesLeft += e.Count;
        UpdateCounter();
        UpdateBar();
        text.text = MovesLeft.ToString();
    }
}
