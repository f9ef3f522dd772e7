/*
 * Hooks the Login button to the GlobalController singleton's Login method when the scene starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoginController : MonoBehaviour {
    public Button Login;

	// Use this for initialization
	public void Start () {
        Login.onClick.AddListener(Singleton<GlobalController>.Instance.Login);
	}

}
