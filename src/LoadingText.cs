/*
 * Animates a loading label by cycling from minimumDotsCount to maximumDotsCount dots, holding each
 * step for switchDuration, with no end.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class LoadingText : MonoBehaviour {
    [SerializeField]
    private float switchDuration = 0.5f;
    [SerializeField]
    private int minimumDotsCount;
    [SerializeField]
    private int maximumDotsCount = 3;

    private TextMeshProUGUI text;

    private static readonly char Dot = '.';
    private static readonly char Space = ' ';

    private void Awake() {
        text = GetComponent<TextMeshProUGUI>();
    }

    private IEnumerator Start() {
        var originalText = text.text;
        while (true) {
            for (var i = minimumDotsCount; i <= maximumDotsCount; i++) {
                // Matching leading spaces keep the text centred; with the defaults, "Loading"
                // becomes " Loading.", then "  Loading..", then "   Loading...".
                text.text = new string(Space, i) + originalText + new string(Dot, i);
                yield return new WaitForSeconds(switchDuration);
            }
        }
    }
}
