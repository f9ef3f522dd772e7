/*
 * Shows a tutorial popup when the board is ready and the count of completed games in the player's
 * progress equals its id; for example, id 2 opens after exactly two completed games. OK closes it.
 */
using UnityEngine;
using UnityEngine.UI;
using Valvirex.API;
using System.Linq;

public class TutorialPanel : PopupPanel {
    [SerializeField]
    int id;

    [SerializeField]
    Button okButton;

    bool ShouldShow {
        get {
            // With no progress loaded, the tutorial never shows.
            if(PlayerData.progress != null) {
                int completedGames = PlayerData.progress.games.Where((UserProgress.Game game) => { return game.IsCompleted; }).Count();
                return completedGames == id;
            }

            return false;
        }
    }

    void Awake() {
        Singleton<EventManager>.Instance.AddListener<BoardReadyEvent>(OnBoardReady);
        okButton.onClick.AddListener(OnOkButtonClick);
    }

    void OnOkButtonClick() {
        ClosePanel();
    }

    void OnBoardReady(BoardReadyEvent e) {
        if(ShouldShow) {
            OpenPanel();
        }
    }
}
