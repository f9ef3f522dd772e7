using UnityEngine;
using UnityEngine.UI;

public class ReviewController : PopupPanel
{
    [SerializeField] Button reviewButton;
    [SerializeField] Button closeButton;

    [SerializeField] int sublevelsInOneLevel = 3;
    [SerializeField] int popupEveryLevels = 7;

    string appStoreId = "YOUR_APP_STORE_ID";
    string androidPackageId = "YOUR_ANDROID_PACKAGE_ID";

    private void Awake()
    {
        reviewButton.onClick.AddListener(OnReviewButtonClick);
        closeButton.onClick.AddListener(OnCloseButtonClick);

        if (CrossSceneDataReceiver.LevelID != null && CrossSceneDataReceiver.LevelID.Equals(new LevelID(1, 3, 1)))
        {
            OpenPanel();
        }
    }

    void OnReviewButtonClick()
    {
        string url = string.Empty;
#if UNITY_IOS
        url = "https://apps.apple.com/app/" + appStoreId;
#elif UNITY_ANDROID
        url = "market://details?id=" + androidPackageId;
#endif
        if (url == string.Empty)
        {
            return;
        }
        Application.OpenURL(url);
        Debug.Log("Launching: " + url);
    }
    void OnCloseButtonClick()
    {
        ClosePanel();

    }
}
