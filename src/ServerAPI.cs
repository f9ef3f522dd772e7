/*
 * Sends REST requests to the game server as coroutines on this component and returns results
 * through callbacks. Each public SendGet, SendPost, SendPut and SendDelete starts a matching
 * coroutine. That coroutine builds the full URL and lets the current Auth stamp the request. It
 * then either fails at once when isOffline is set or sends the request. A 200 or 201 reply passes
 * the body text to a wrapper that deserializes it with Newtonsoft into the caller's type. Any
 * other status goes to onFail with the status code, the body that was sent and the reply text.
 */
using UnityEngine;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine.Networking;
using UnityEngine.Events;
using System.Text;

public class ServerAPI : Singleton<ServerAPI>
{
    /// <summary>
    /// Stamps credentials on each outgoing request; while this is null, requests go out without
    /// them.
    /// </summary>
    public IAuth Auth;
	public string DebugID;
	public string DebugToken;
	/// <summary>
	/// Every coroutine checks this before sending; while it is true, each request skips the network
	/// and calls onFail with code 0 and null texts.
	/// </summary>
	public bool isOffline;
	
	public void SetUpTestAuth()
	{
		Auth = new TestAuthentication();
		// TestAuthentication is initialised with no callback, so nothing is notified when it is
		// ready.
		Auth.Init(null);
	}

	public void SetUpAuth(UnityAction callback)
	{
		Auth = new Authentication();
		Auth.Init(callback);
	}

    public void Start()
	{
		// Unless DebugID is empty, the fixed ID and token replace the stored UserID and Token
		// preferences when this object starts.
		if(DebugID != string.Empty)
		{
			PlayerPrefs.SetString("UserID", DebugID);
			PlayerPrefs.SetString("Token", DebugToken);
		}
	}

	public void SendGet<T>(string apiCommand, UnityAction<T> onSuccess, UnityAction<long, string, string> onFail)
	{
		// The JSON is deserialized even when onSuccess is null; failures skip deserialization and
		// reach onFail directly.
		StartCoroutine(SendGetCoroutine(apiCommand, (json) =>
		{
			var result = JsonConvert.DeserializeObject<T>(json);
			if(onSuccess != null)
				onSuccess(result);
		}, onFail));
	}

	/// <summary>
	/// apiParams is sent as the raw JSON body; null leaves the request with the empty body it was
	/// created with.
	/// </summary>
	public void SendPost<T>(string apiCommand, string apiParams, UnityAction<T> onSuccess, UnityAction<long, string, string> onFail)
	{
		StartCoroutine(SendPostCoroutine(apiCommand, apiParams, (json) =>
		{
			var result = JsonConvert.DeserializeObject<T>(json);
			if(onSuccess != null)
				onSuccess(result);
		}, onFail));
	}

    public void SendDelete<T>(string apiCommand, UnityAction<T> onSuccess, UnityAction<long, string, string> onFail)
    {
        StartCoroutine(SendDeleteCoroutine(apiCommand, (json) =>
        {
            var result = JsonConvert.DeserializeObject<T>(json);
            if (onSuccess != null)
                onSuccess(result);
        }, onFail));
    }

    /// <summary>
    /// apiParams must not be null, because the PUT coroutine encodes it without a check.
    /// </summary>
    public void SendPut<T>(string apiCommand, string apiParams, UnityAction<T> onSuccess, UnityAction<long, string, string> onFail)
	{
		StartCoroutine(SendPutCoroutine(apiCommand, apiParams, (json) =>
		{
			var result = JsonConvert.DeserializeObject<T>(json);
			if(onSuccess != null)
				onSuccess(result);
		}, onFail));
	}

	IEnumerator SendGetCoroutine(string apiCommand, UnityAction<string> onSuccess, UnityAction<long, string, string> onFail)
	{
		// Example: apiCommand "maps" yields API_URL + API_BASE + "maps".
		var url = APIHelper.API_URL + APIHelper.API_BASE + apiCommand;
		var www = UnityWebRequest.Get(url);
		// SetAuth takes the request by ref, so the implementation can alter or replace it before
		// it is sent.
		if(Auth != null)
			Auth.SetAuth(ref www);

		// The request is built and authenticated before this check, but it is never sent while
		// offline.
		if(isOffline)
        {
			if(onFail != null)
				onFail(0, null, null);
			yield break;
		}

		yield return www.Send();
		// Only 200 and 201 count as success; any other code, including other 2xx codes, takes the
		// failure path.
		if(www.responseCode == 200 || www.responseCode == 201)
		{
			Debug.Log("WWW Ok!: " + www.downloadHandler.text);
			if(onSuccess != null)
				onSuccess(www.downloadHandler.text);
		}
		else
		{
			Debug.Log("WWW Error Request: " + url);
			Debug.Log("WWW Error Params: " + "No-GetOnly");
			Debug.Log("WWW Error: " + www.error + www.downloadHandler.text);

			// Only a network-level error on GET sets the offline flag. HTTP error statuses do not
			// set it, and no path in this class clears it.
			if(www.isNetworkError)
				isOffline = true;

			if(onFail != null)
				onFail(www.responseCode, null, www.downloadHandler.text);
		}
	}

	IEnumerator SendPostCoroutine(string apiCommand, string apiParams, UnityAction<string> onSuccess, UnityAction<long, string, string> onFail)
	{
		var url = APIHelper.API_URL + APIHelper.API_BASE + apiCommand;
		// Posting an empty string creates the request. The JSON upload handler then replaces that
		// body when parameters are given and tags it as application/json.
		UnityWebRequest www = UnityWebRequest.Post(url, string.Empty);
		if(apiParams != null)
		{
			UploadHandler uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(apiParams));
			uploadHandler.contentType = "application/json";
			www.uploadHandler = uploadHandler;
		}

		if(Auth != null)
			Auth.SetAuth(ref www);

		if(isOffline)
        {
			if(onFail != null)
				onFail(0, null, null);
			yield break;
        }

        yield return www.Send();
		if (www.responseCode == 200 || www.responseCode == 201)
		{
			Debug.Log("WWW Ok!: " + www.downloadHandler.text);
			if(onSuccess != null)
				onSuccess(www.downloadHandler.text);
		}
		else
		{
			Debug.Log("WWW Error Request: " + url);
			Debug.Log("WWW Error Params: " + apiParams);
			Debug.Log("WWW Error: " + www.error + www.downloadHandler.text);

			if(onFail != null)
				onFail(www.responseCode, apiParams, www.downloadHandler.text);
		}
	}

	IEnumerator SendPutCoroutine(string apiCommand, string apiParams, UnityAction<string> onSuccess, UnityAction<long, string, string> onFail)
	{
		var url = APIHelper.API_URL + APIHelper.API_BASE + apiCommand;

		// The body is encoded as UTF-8 before the request exists, and UnityWebRequest.Put receives
		// those bytes.
		UploadHandler uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(apiParams));
		uploadHandler.contentType = "application/json";
		UnityWebRequest www = UnityWebRequest.Put(url, uploadHandler.data);

		if(Auth != null)
			Auth.SetAuth(ref www);
		
		if(isOffline)
        {
			if(onFail != null)
				onFail(0, null, null);
			yield break;
        }

        yield return www.Send();
		if (www.responseCode == 200 || www.responseCode == 201)
		{
			Debug.Log("WWW Ok!: " + www.downloadHandler.text);
			if(onSuccess != null)
				onSuccess(www.downloadHandler.text);
		}
		else
		{
			Debug.Log("WWW Error Request: " + url);
			Debug.Log("WWW Error Params: " + apiParams);
			Debug.Log("WWW Error: " + www.error + www.downloadHandler.text);

			if(onFail != null)
				onFail(www.responseCode, apiParams, www.downloadHandler.text);
		}
	}

	IEnumerator SendDeleteCoroutine(string apiCommand, UnityAction<string> onSuccess, UnityAction<long, string, string> onFail)
	{
		var url = APIHelper.API_URL + APIHelper.API_BASE + apiCommand;

		// DELETE carries no body, so the error log and onFail report no parameters.
		UnityWebRequest www = UnityWebRequest.Delete(url);
		
		if(Auth != null)
			Auth.SetAuth(ref www);
		
		if(isOffline)
        {
			if(onFail != null)
				onFail(0, null, null);
			yield break;
        }

        yield return www.Send();
		if (www.responseCode == 200 || www.responseCode == 201)
		{
			Debug.Log("WWW Ok!: " + www.downloadHandler.text);
			if(onSuccess != null)
				onSuccess(www.downloadHandler.text);
		}
		else
		{
			Debug.Log("WWW Error Request: " + url);
			Debug.Log("WWW Error Params: " + "No-DeleteOnly");
			Debug.Log("WWW Error: " + www.error + www.downloadHandler.text);

			if(onFail != null)
				onFail(www.responseCode, null, www.downloadHandler.text);
		}
	}
}
