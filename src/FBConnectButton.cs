/*
 * Shows a Facebook connect button only while there is no Facebook login and no stored FacebookId,
 * and logs in after an internet check. After a login, if a local account is stored under UserID
 * and Token, auth is set up and that account is updated with device credentials, storing the
 * Facebook id it returns. A 409 from that update falls back to posting a Facebook session, which
 * replaces all stored prefs with the new account. CheckIfLocalUser fills the userID and token
 * fields, and SynchronizePlayer and StartNewSession read them later.
 */
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using Valvirex.API;
using Facebook.Unity.Example;

public class FBConnectButton : MonoBehaviour
{
	[Header("Animators")]
	public Animator connectAnimator;

	[Header("Buttons")]
	public Button connect;

	[Header("CanvasGroup")]
	public CanvasGroup buttonCanvasGroup;

	private string userID;
	private string token;

	void Start()
	{
		// The button stays hidden and unclickable until UpdateFBButton decides the player still
		// needs to connect.
		buttonCanvasGroup.alpha = 0;
		buttonCanvasGroup.interactable = false;
		Singleton<FacebookManager>.Instance.InitializeFacebook();
		InitFBButton();
	}

	void InitFBButton()
	{
		StartCoroutine(UpdateFBButton());
	}

	System.Collections.IEnumerator UpdateFBButton()
	{
		// Waits one frame per pass, because the checks below read FB login state, which needs the
		// SDK initialized.
		while (!FB.IsInitialized) { yield return null; }

		if (FB.IsLoggedIn && AccessToken.CurrentAccessToken != null)
		{
			PlayerPrefs.SetString("FacebookId", AccessToken.CurrentAccessToken.UserId);
		}

		// A stored FacebookId counts as already connected even when the SDK reports no login, so
		// the listener is never added.
		if (!FB.IsLoggedIn && string.IsNullOrEmpty(PlayerPrefs.GetString("FacebookId")))
		{
			buttonCanvasGroup.alpha = 1;
			buttonCanvasGroup.interactable = true;
			connect.onClick.AddListener(ConnectClick);
		}
	}

	void ConnectClick()
	{
		StartCoroutine(Singleton<ConnectionManager>.Instance.CheckInternetConnection((internetConnection) =>
		{
			if (internetConnection)
			{
				Singleton<FacebookManager>.Instance.Login(HandleLoginResult);
			}
		}));
	}

	void HandleLoginResult(ILoginResult loginResult)
	{
		if (loginResult.AccessToken != null)
		{
			gameObject.SetActive(false);
			// Without a stored local account, only the analytics event follows the login and no
			// server sync happens.
			if (CheckIfLocalUser())
			{
				Singleton<ServerAPI>.Instance.SetUpAuth(SynchronizePlayer);
			}

			AnalyticsController.LogEventFacebookLogin(loginResult.AccessToken.UserId);
		}
		else
		{
			Debug.Log("AccessToken doesn't exist\n" + loginResult.RawResult);
		}
	}

	bool CheckIfLocalUser()
	{
		userID = PlayerPrefs.GetString("UserID");
		token = PlayerPrefs.GetString("Token");
		return !string.IsNullOrEmpty(userID) && !string.IsNullOrEmpty(token);
	}

	void SynchronizePlayer()
	{
		var request = new Users.UsersRequest()
		{
			credentials = Authentication.GetDeviceCredentials(false)
		};

		Users.Put(userID, request, (user) => {
			var facebookId = user.facebook_id;
			if (string.IsNullOrEmpty(facebookId))
			{
				// If the server's user record has no Facebook id, the id from the current login is
				// stored instead.
				facebookId = AccessToken.CurrentAccessToken.UserId;
			}
			PlayerPrefs.SetString("FacebookId", facebookId);
			PlayerPrefs.Save();
		}, (errorCode, param, errorMessage) => {
			// On 409 a session is started from the Facebook login; once it succeeds all local prefs
			// are wiped and it replaces the local account.
			if (errorCode == 409)
			{
				StartNewSession();
			}
		});
	}

	void StartNewSession()
	{
		var sessionRequest = new Users.UsersRequest
		{
			credentials = new System.Collections.Generic.List<Users.Credential>()
			{
				new Users.Credential{type = "facebook", facebook_id = AccessToken.CurrentAccessToken.UserId, access_token = AccessToken.CurrentAccessToken.TokenString},
			}
		};
		Sessions.Post(sessionRequest, (response) => {
			// Every pref, including ones unrelated to the account, is cleared before the new
			// session's ids are written.
			PlayerPrefs.DeleteAll();
			userID = response.session.user.user_id;
			token = response.session.token;
			PlayerPrefs.SetString("UserID", userID);
			PlayerPrefs.SetString("Token", token);
			var facebookId = response.session.user.facebook_id;
			if (!string.IsNullOrEmpty(facebookId))
			{
				PlayerPrefs.SetString("FacebookId", facebookId);
			}
			PlayerPrefs.Save();
			Singleton<ServerAPI>.Instance.SetUpAuth(() => { });
		}, (errorCode, param, errorMessage) => {
			Debug.Log(errorMessage);
		});
	}
}
