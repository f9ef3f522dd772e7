/*
 * IAuth implementation with fixed credentials. Init sets a fixed user id and session id and
 * invokes the action at once. SetAuth always adds a Basic header built from those two values, with
 * no emptiness check like the one in Authentication.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

public class TestAuthentication : IAuth
{
    public string UserID;
    public string SessionID;

    public void SetAuth(ref UnityWebRequest request)
    {
        request.SetRequestHeader("Authorization",
            "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes($"{UserID}:{SessionID}")));
    }

    public void Init(UnityAction action)
    {
        UserID = "TEST_USER_ID_PLACEHOLDER";
        SessionID = "TEST_SESSION_TOKEN_PLACEHOLDER";
        action?.Invoke();
    }

    public bool CheckIfLocalUser()
    {
        return UserID != string.Empty;
    }

    public string GetUserID()
    {
        return UserID;
    }
}
