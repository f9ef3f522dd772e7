/*
 * Popup panel whose root Image catches raycasts only while the panel is open. Its back button
 * closes the panel and clears the ServerAPI offline flag, while the close button only closes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConnectionController : PopupPanel
{
    [Header("Animators")] public Animator closeAnimator;
    public Animator backAnimator;

    [Header("Buttons")] public Button close;
    public Button back;

    void Start()
    {
        close.onClick.AddListener(ClosePanel);
        back.onClick.AddListener(OnBack);
    }

    public override void OpenPanel()
    {
        base.OpenPanel();
        // With raycastTarget on, the panel takes clicks aimed at UI beneath it until ClosePanel
        // turns it off.
        GetComponent<Image>().raycastTarget = true;
    }

    public override void ClosePanel()
    {
        base.ClosePanel();
        GetComponent<Image>().raycastTarget = false;
    }

    public void OnBack()
    {
        ClosePanel();
        Singleton<ServerAPI>.Instance.isOffline = false;
    }
}
