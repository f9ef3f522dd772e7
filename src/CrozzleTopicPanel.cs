/*
 * Shows the started board's topic, upper-cased, in a text label whenever GameStartedEvent arrives.
 */
using UnityEngine;
using TMPro;

public class CrozzleTopicPanel : MonoBehaviour {
    [SerializeField]
    TextMeshProUGUI text;

    private void Awake() {
        Singleton<EventManager>.Instance.AddListener<GameStartedEvent>(OnGameStarted);
    }

    private void OnGameStarted(GameStartedEvent e) {
        text.text = e.CrozzleBoard.topic.ToUpper();
    }
}
