/*
 * Opens a session on the server from either a Users.UsersRequest or a prepared JSON string, and
 * receives the session ID, token and user. The typed overload reports failure to the caller's
 * callback. The string overload sends failures to OnFail, which only picks a description for the
 * status code.
 */
using UnityEngine;
using UnityEngine.Events;
using Newtonsoft.Json;

namespace Valvirex.API
{
	public class Sessions
	{
		public static string URL = "sessions";
		private static UnityAction<long, string, string> onFail;

		[System.Serializable]
		public class Session
		{
			public string session_id;
			public string created;
			public string token;
			public Users.User user;
		}

		public Session session;

		public static string GetURL() { return URL; }

		public static void Post(Users.UsersRequest request, UnityAction<Sessions> onSuccess, UnityAction<long, string, string> onFail)
		{
			Singleton<ServerAPI>.Instance.SendPost(GetURL(), JsonConvert.SerializeObject(request), onSuccess, onFail);
		}

		/// <summary>
		/// jsonRequest is sent unchanged as the body, so it must already be valid JSON.
		/// </summary>
		public static void Post(string jsonRequest, UnityAction<Sessions> onSuccess)
		{
			Singleton<ServerAPI>.Instance.SendPost(GetURL(), jsonRequest, onSuccess, OnFail);
		}

		public static void OnFail(long errorCode, string param, string errorMessage)
		{
			var errorText = "Error";
			// Codes other than 400, 401, 404, 409 and 500 keep the generic text.
			switch(errorCode)
			{
				case 400:
					errorText = "Invalid/malformatted request";
					break;
				case 401:
					errorText = "Invalid credentials. This means the returned credentials failed to validate.";
					break;
				case 404:
					errorText = "User does not exist";
					break;
				case 409:
					errorText = "Conflict, a user with the given credentials already exist.";
					break;
				case 500:
					errorText = "Problem with JSON";
					break;
			}
		}
	}
}
