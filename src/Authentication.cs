/*
 * Signs the player in to the game server and keeps the resulting user id and session token both in
 * PlayerPrefs and in public fields, which SetAuth turns into a Basic Authorization header. Init
 * either reuses stored credentials and calls Login, or creates a user from device credentials and
 * then logs in. A creation conflict falls back to opening a session. A 404 on that path falls back
 * to a local-credential session plus a credential update. Other failures mark ServerAPI offline.
 * Failure handlers pass control on to the caller's action instead of stopping, sometimes after
 * retrying by another route.
 */
using System;
using System.Collections.Generic;
using Valvirex.API;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class Authentication : IAuth
{
    public string UserID;
    public string Token;

    /// <summary>
    /// Loading the stored id and token into the fields is a side effect that Init relies on, since
    /// Login then queries this UserID. The result is true only when both values are non-empty.
    /// </summary>
    public bool CheckIfLocalUser()
    {
        UserID = PlayerPrefs.GetString("UserID", null);
        Token = PlayerPrefs.GetString("Token", null);

        return !string.IsNullOrEmpty(UserID) && !string.IsNullOrEmpty(Token);
    }

    /// <summary>
    /// With newUser true, the local device credential is always added. With false, it is added only
    /// when no Facebook session exists. For example, a Facebook login with newUser false gives one
    /// facebook credential, and no login gives one local credential.
    /// </summary>
    public static List<Users.Credential> GetDeviceCredentials(bool newUser = true)
    {
        var credentials = new List<Users.Credential>();
        
        if (FB.IsLoggedIn)
        {
            credentials.Add(new Users.Credential()
            {
                type = "facebook",
                facebook_id = AccessToken.CurrentAccessToken.UserId,
                access_token = AccessToken.CurrentAccessToken.TokenString,
            });
        }

        if(newUser || credentials.Count == 0)
        {
            credentials.Add(new Users.Credential()
            {
                type = "local",
                user_name =
                    $"{SystemInfo.deviceUniqueIdentifier}{GlobalController.Instance.AlternativeUserID}",
                password = $"Pass{SystemInfo.deviceUniqueIdentifier}Salt",
            });
        }

        return credentials;
    }

    
    public void Init(UnityAction action)
    {
        if (CheckIfLocalUser())
        {
            Login(action);
        }
        else
        {
            CreateNewUser(new Users.UsersRequest()
            {
                credentials = GetDeviceCredentials()
            }, () => { Login(action); });
        }
    }

    // Crate user
    // body: User referring to device and facebook account   => 200 OK Success returns SessionResponse
    // body: User referring to device                        => 409 Conflict, device logged in with facebook on other device
    // body: User referring to facebook                      => 409 Conflict, facebook logged in on other device
    // body: User referring to facebook and device           => 200 OK Merge players.
    public void CreateNewUser(Users.UsersRequest userRequest, UnityAction action)
    {
        // On success both id and token are persisted. A Facebook id is written only when the
        // server returns one; otherwise any FacebookId stored earlier is kept.
        Users.Post(userRequest, response =>
        {
            UserID = response.session.user.user_id;
            Token = response.session.token;

            PlayerPrefs.SetString("UserID", UserID);
            PlayerPrefs.SetString("Token", Token);

            var fbId = response.session.user.facebook_id;
            if (!string.IsNullOrEmpty(fbId))
            {
                PlayerPrefs.SetString("FacebookId", fbId);
            }
            
            PlayerPrefs.Save();
            action.Invoke();
        }, (errorCode, param, errorMessage) =>
        {
            // On 409 the action is handed to CreateNewSession, which invokes it, so it is not
            // called again here. The session request uses GetDeviceCredentials(false), which
            // prefers the Facebook credential.
            if (errorCode == 409)
            {
                CreateNewSession(new Users.UsersRequest()
                {
                    ad_tracking_enabled = true,
                    app_tracking_enabled = true,
                    advertiser_id = "default",
                    credentials = GetDeviceCredentials(false)
                }, action);
            }

            // Code 0 continues to the action without marking ServerAPI offline.
            if (errorCode == 0)
            {
                action.Invoke();
            }
            else if (errorCode != 409)
            {
                // Any other refusal goes on offline, where Login falls back to the local user.
                Singleton<ServerAPI>.Instance.isOffline = true;
                action.Invoke();
            }
        });
    }

    public void Login(UnityAction action)
    {
        // Get existing account info first.
        Users.Get(UserID, response =>
        {
            // success
            PlayerData.currentUser = GlobalController.SaveCachedUser(response.user);
            action.Invoke();
        }, (code, param, message) =>
        {
            // Fail to connect to server. Local backup.
            if (code == 0)
            {
                // Uses the cached user if there is one; otherwise it caches a new user with the
                // stored UserID and 15 gems.
                var savedUser = GlobalController.LoadCachedUser();
                if (savedUser == null)
                {
                    savedUser = GlobalController.SaveCachedUser(new Users.User()
                    {
                        user_id = PlayerPrefs.GetString("UserID"),
                        gems = 15,
                    });
                }

                PlayerData.currentUser = savedUser;
                action.Invoke();
            }
            else
            {
                // Server lost local user.
                CreateNewUser(new Users.UsersRequest()
                {
                    credentials = GetDeviceCredentials()
                }, () => { Login(action); });
            }
        });
    }

    // Create session for user
    // body: facebook token and id   => 200 OK Success returns SessionResponse
    // body: device id     => 404 Not found
    public void CreateNewSession(Users.UsersRequest userRequest, UnityAction action)
    {
        Sessions.Post(userRequest, response =>
        {
            UserID = response.session.user.user_id;
            Token = response.session.token;

            PlayerPrefs.SetString("UserID", UserID);
            PlayerPrefs.SetString("Token", Token);
            var fbId = response.session.user.facebook_id;
            if (!string.IsNullOrEmpty(fbId))
            {
                PlayerPrefs.SetString("FacebookId", fbId);
            }

            PlayerPrefs.Save();
            action.Invoke();
        },(errorCode, param, errorMessage) =>
        {
            // On 404 a session is opened with the local credential alone and the Facebook
            // credential is attached afterwards; any other error marks ServerAPI offline.
            if (errorCode == 404)
            {
                LoginLocalAndUpdateFacebook(action);
            }
            else
            {
                Singleton<ServerAPI>.Instance.isOffline = true;
                action.Invoke();
            }
        });
    }

    /// <summary>
    /// Opens a session with only the local device credential, stores its id and token, then sends a
    /// Put with GetDeviceCredentials(false), which carries the Facebook credential when logged in.
    /// The stored FacebookId is the one the server returns, or the current access token's user id
    /// when that is empty. A failed Put only logs, while a failed session also marks ServerAPI
    /// offline.
    /// </summary>
    private void LoginLocalAndUpdateFacebook(UnityAction action)
    {
        var userRequest = new Users.UsersRequest()
        {
            ad_tracking_enabled = true,
            app_tracking_enabled = true,
            advertiser_id = "default",
            credentials = new List<Users.Credential>()
            {
                new Users.Credential()
                {
                    type = "local",
                    user_name =
                        $"{SystemInfo.deviceUniqueIdentifier}{GlobalController.Instance.AlternativeUserID}",
                    password = $"Pass{SystemInfo.deviceUniqueIdentifier}Salt",
                }
            }
        };
        Sessions.Post(userRequest, (response) =>
        {
            UserID = response.session.user.user_id;
            Token = response.session.token;

            PlayerPrefs.SetString("UserID", UserID);
            PlayerPrefs.SetString("Token", Token);
            PlayerPrefs.Save();

            Users.Put(UserID,
                new Users.UsersRequest()
                {
                    credentials = GetDeviceCredentials(false)
                },
                (user) =>
                {
                    string fbId = user.facebook_id;
                    if (string.IsNullOrEmpty(fbId))
                    {
                        fbId = AccessToken.CurrentAccessToken.UserId;
                    }

                    PlayerPrefs.SetString("FacebookId", fbId);
                    PlayerPrefs.Save();
                    action.Invoke();
                }, (errorCode, param, errorMessage) =>
                {
                    Debug.Log(errorMessage);
                    action.Invoke();
                });
        }, (errorCode, param, errorMessage) => 
        {
            Debug.Log(errorMessage);
            Singleton<ServerAPI>.Instance.isOffline = true;
            action.Invoke();
        });
    }
    public string GetUserID()
    {
        return UserID;
    }

    /// <summary>
    /// The header is added only when both token and user id are set. With id "u" and token "t", the
    /// header value is "Basic " followed by the base64 of "u:t".
    /// </summary>
    public void SetAuth(ref UnityWebRequest request)
    {
        if (string.IsNullOrEmpty(Token) || string.IsNullOrEmpty(UserID))
        {
            return;
        }
        
        string authorization = $"Basic {System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes($"{UserID}:{Token}"))}";
        request.SetRequestHeader("Authorization", authorization);
    }
}
