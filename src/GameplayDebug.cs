/*
 * Lets the gameplay scene run without a board handed over from another scene by deserializing one
 * from a JSON string set in the inspector. The W and L keys raise win and loss events.
 */
using UnityEngine;

public class GameplayDebug : MonoBehaviour {
    [SerializeField] private string debugCrozzleBoardJson;

    private void Awake() {
        // Only fills the gap when no board was set, so a board from another scene is never
        // replaced.
        if (CrossSceneDataReceiver.CurrentCrozzleBoard == null) {
            LoadDebugCrozzleBoard();
        }
    }

    private void Update() {
        if (Input.GetKeyDown(KeyCode.W)) {
            Singleton<EventManager>.Instance.Invoke(new GameWonEvent());
        }

        if (Input.GetKeyDown(KeyCode.L)) {
            Singleton<EventManager>.Instance.Invoke(new GameLostEvent());
        }
    }

    private void LoadDebugCrozzleBoard() {
        CrossSceneDataReceiver.CurrentCrozzleBoard =
            Newtonsoft.Json.JsonConvert.DeserializeObject<CrozzleBoard>(debugCrozzleBoardJson);
        // Gives the debug board a fixed LevelID.
        CrossSceneDataReceiver.LevelID = new LevelID(1, 1, 1);
    }
}
