/*
 * A click on the ask button starts a connectivity check coroutine from the ConnectionManager
 * singleton. Sharing on the ShareController panel begins only when the callback reports a
 * connection.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.UI;

public class AskButton : MonoBehaviour
{
    [Header ("Animators")]
    public Animator buttonAnimator;

    [Header ("Buttons")]
    public Button ask;
   
    [Header ("Panels")]
    public ShareController sharePanel;

    // Start is called before the first frame update
    void Start()
    {
        ask.onClick.AddListener(AskClick);
    }

    void AskClick() {
        StartCoroutine(Singleton<ConnectionManager>.Instance.CheckInternetConnection((bool internetConnection) => {
            if (internetConnection) {
                sharePanel.InitializeSharing();
            }
        }));
    }

}
