/*
 * Keeps the in-game gem label in step with the current user's gem count, and hides the diamonds
 * object once the game is won.
 */
using UnityEngine;
using System.Collections;
using TMPro;

public class IngameGemsController : Singleton<PointsController> {
    private float refreshDelay = 0.5f;

    public TextMeshProUGUI Gems;

    public GameObject Diamonds;

    private void Awake() {
        Singleton<EventManager>.Instance.AddListener<GameWonEvent>(OnGameWon);
        Diamonds.SetActive(true);
    }

    private void Start() {
        StartCoroutine(Refresh());
    }

    /// <summary>
    /// A delayed refresh starts every frame, so the label trails the gem count by about
    /// refreshDelay.
    /// </summary>
    private void Update() {
        StartCoroutine(Refresh());
    }

    private void OnGameWon(GameWonEvent e) {

        Diamonds.SetActive(false);
    }

    private IEnumerator Refresh() {
        yield return new WaitForSeconds(refreshDelay);
        // With no current user, the label shows 15.
        Gems.text = PlayerData.currentUser != null ? PlayerData.currentUser.gems.ToString() : "15";
    }
}
