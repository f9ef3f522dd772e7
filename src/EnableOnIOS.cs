using UnityEngine;

public class EnableOnIOS : MonoBehaviour
{
    [SerializeField] private GameObject restoreButton;

    private void Awake()
    {
        #if UNITY_IOS
        restoreButton.SetActive(true);
        #elif UNITY_ANDROID
        restoreButton.SetActive(false);
        #endif
    }
}
