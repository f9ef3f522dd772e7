/*
 * Popup with close and back buttons. Back closes the panel, reloads the Map scene with player
 * initialisation and clears the offline flag. The panel's Image catches raycasts only while open.
 */
using UnityEngine;
using UnityEngine.UI;

public class NoCrozzlePanel : PopupPanel
{
    [Header("Animators")]
    public Animator closeAnimator;
    public Animator backAnimator;

    [Header("Buttons")]
    public Button close;
    public Button back;

    private void Start()
    {
        close.onClick.AddListener(ClosePanel);
        // Listeners run in the order added, so the panel closes before OnBack starts the scene
        // load.
        back.onClick.AddListener(ClosePanel);
        back.onClick.AddListener(OnBack);
    }

    public override void OpenPanel()
    {
        base.OpenPanel();
        // Turns on raycasts so the open panel blocks clicks on the UI behind it.
        GetComponent<Image>().raycastTarget = true;
    }

    public override void ClosePanel()
    {
        base.ClosePanel();
        GetComponent<Image>().raycastTarget = false;
    }

    public void OnBack()
    {
        Singleton<LoadingController>.Instance.LoadScene(SceneName.Map, Singleton<GlobalController>.Instance.InitializePlayerCoroutine());
        Singleton<ServerAPI>.Instance.isOffline = false;
    }
}
