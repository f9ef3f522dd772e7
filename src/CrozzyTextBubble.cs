/*
 * Pops up an animated speech bubble with a localized message. CloseMatchReportedEvent selects the
 * right-in-wrong term and BackToMapRequestedEvent selects the back term. Each handler sets the
 * term before firing the Show trigger, so the bubble animates in with the new text.
 */
using UnityEngine;
using I2.Loc;

public class CrozzyTextBubble : MonoBehaviour {
    private static readonly string ShowAnimatorParameterName = "Show";

    [SerializeField]
    private Localize crozzyBubbleText;

    private Animator animator;

    /// <summary>
    /// Term keys passed to Localize.SetTerm.
    /// </summary>
    private string rightInWrongTerm = "BUBBLE_RIGHTINWRONG";

    private string backTerm = "BUBBLE_BACK";

    private void Awake() {
        animator = GetComponent<Animator>();

        Singleton<EventManager>.Instance.AddListener<CloseMatchReportedEvent>(OnCloseMatchReported);
        Singleton<EventManager>.Instance.AddListener<BackToMapRequestedEvent>(OnBackToMapRequested);
    }

    private void Show() {
        animator.SetTrigger(ShowAnimatorParameterName);
    }

    private void OnBackToMapRequested(BackToMapRequestedEvent e) {
        crozzyBubbleText.SetTerm(backTerm);
        Show();
    }

    private void OnCloseMatchReported(CloseMatchReportedEvent e) {
        crozzyBubbleText.SetTerm(rightInWrongTerm);
        Show();
    }
}
