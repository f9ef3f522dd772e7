/*
 * Button that wipes the local player. It deletes all PlayerPrefs, clears PlayerData, logs out of
 * Facebook if initialised, sets a new random 20-character alternative user ID and loads the Login
 * scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(Button))]
public class ResetPlayerButton : MonoBehaviour
{
    Button button;

    void Awake()
    {
        button = GetComponent<Button>();

        button.onClick.AddListener(OnClickButton);
    }

    void OnClickButton()
    {
        // Deletes every saved preference, including each locale's current level.
        PlayerPrefs.DeleteAll();
        PlayerData.Reset();
        if (Facebook.Unity.FB.IsInitialized)
        {
            Facebook.Unity.FB.LogOut();
        }
        Singleton<GlobalController>.Instance.AlternativeUserID = RandomString(20);
        Debug.Log("New AlternativeUserID: " + Singleton<GlobalController>.Instance.AlternativeUserID);
        SceneManager.LoadScene(SceneName.Login);
    }

    /// <summary>
    /// Builds a string from the 62 listed characters; Random.Range with ints excludes the upper
    /// bound, so each index stays valid.
    /// </summary>
    string RandomString(int length)
    {
        const string chars = "qwertyuiopasdfghjklzxcvbnmQWERTYUIOPASDFGHJKLZXCVBNM1234567890";
        string result = string.Empty;
        for (int i = 0; i < length; i++)
            result += chars[UnityEngine.Random.Range(0, chars.Length)];
        return result;
    }
}
