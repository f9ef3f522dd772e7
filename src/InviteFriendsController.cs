/*
 * An invite popup whose invite button hands a localized message, with a fixed link appended, to
 * NativeShare.ShareScreenshotWithText, and whose close button closes the panel.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class InviteFriendsController : PopupPanel
{
    [SerializeField] private Button inviteButton;
    [SerializeField] private Button closeButton;
    [SerializeField] private NativeShare nativeShare;

    /// <summary>
    /// Listeners are added once in Awake, so the buttons never get duplicate handlers from
    /// reopening the popup.
    /// </summary>
    private void Awake(){
        inviteButton.onClick.AddListener(OnInviteButtonClick);
        closeButton.onClick.AddListener(OnCloseButtonClick);
    }

    private void OnInviteButtonClick(){
        nativeShare.ShareScreenshotWithText(LocalizationManager.GetTermTranslation("VALVIREX_INVITE_MESSAGE") + "https://tosto.re/valvirex", string.Empty, true);
    }

    private void OnCloseButtonClick(){
        ClosePanel();
    }

}
