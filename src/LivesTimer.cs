/*
 * Shows the countdown to the next regenerated life as mm:ss. It animates itself in while lives are
 * below the maximum and out when they are full. LivesController.RegenerateLives runs on wake and
 * every frame, so the count and timer are current before the text and visibility read them.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LivesTimer : MonoBehaviour {

    private Animator animator;
    private TextMeshProUGUI text;

    /// <summary>
    /// Starts false, so Show and Hide fire their triggers only on a change; a timer that starts at
    /// full lives sends no Hide.
    /// </summary>
    private bool isVisible;

    private void Awake() {
        animator = GetComponent<Animator>();
        text = GetComponentInChildren<TextMeshProUGUI>();
        LivesController.RegenerateLives();
    }



    private void Update() {
        LivesController.RegenerateLives();
        UpdateText();
        DetermineVisibility();
    }

    private void UpdateText() {
        var time = LivesController.TimeUntilRegeneration; 
        text.text = string.Format(TimeSpanFormatString, time.Minutes, time.Seconds);
    }

    private void DetermineVisibility() {
        if (LivesController.Count == LivesController.MaxLives) {
            //Anim to hide it
            Hide();
        } else { //Anim to show it
            Show();
        }
    }
    private void Show() {
        if (!isVisible) {
            isVisible = true;
            animator.SetTrigger(ShowAnimatorParameterName);
        }
    }

    private void Hide() {
        if (isVisible) {
            isVisible = false;
            animator.SetTrigger(HideAnimatorParameterName);
        }
    }

    private static readonly string ShowAnimatorParameterName = "Show";
    private static readonly string HideAnimatorParameterName = "Hide";
    private static readonly string TimeSpanFormatString = "{0:00}:{1:00}";

}
