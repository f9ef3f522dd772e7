using System.Collections;
using UnityEngine;

/// <summary>
/// Share panel behind the Ask button: captures the board camera and shares the picture.
/// </summary>
public class ShareController : PopupPanel
{
    [SerializeField] private ScreenshotManager screenshotManager;
    [SerializeField] private Camera boardCamera;
    [SerializeField] private NativeShare nativeShare;

    public void InitializeSharing()
    {
        OpenPanel();
        screenshotManager.GetSpriteFromCamera(boardCamera);
        StartCoroutine(ShareWhenCaptured());
    }

    IEnumerator ShareWhenCaptured()
    {
        // ScreenshotManager turns its camera off once the PNG is written.
        Camera captureCamera = screenshotManager.GetComponent<Camera>();
        while (captureCamera.enabled)
        {
            yield return null;
        }

        string text = I2.Loc.LocalizationManager.GetTermTranslation("VALVIREX_INVITE_MESSAGE") + "https://share.example/valvirex";
        nativeShare.ShareScreenshotWithText(text, string.Empty, false);
        AnalyticsController.LogEventShareScreenshotSuccess();
    }
}
