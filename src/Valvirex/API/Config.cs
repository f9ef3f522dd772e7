/*
 * Fetches client configuration from a URL built from the platform, a version number, the current
 * user and the locale. The same class is the shape that the JSON reply is deserialized into.
 * GetURL fills in the template, and Get sends it through ServerAPI with the caller's callbacks.
 */
using UnityEngine.Events;
using UnityEngine;
using System.Collections.Generic;

namespace Valvirex.API
{
	public class Config
	{
		public static string URL = "config/<platform>/<version>/<user_id>/<locale>";
		public Global global;
		public Ads ads;
		public Dictionary<string, bool> inAnyAbTest;
		public bool wrong_version;

		public class Global
		{
			public bool allowRatePopup;
			public int maxLoadDurationSounds;
		}

		public class Ads
		{
			public int maxTimesShown;
			public float minDurationBetweenAds;
		}

		public static string GetURL()
		{
			// Mobile builds send this version; desktop and any other platform send -1 instead.
			int version = 89;
			var platform = string.Empty;
			var user_id = string.Empty;
			var locale = PlayerData.LongLocale;

			switch(Application.platform)
			{
				case RuntimePlatform.IPhonePlayer:
					platform = "ios";
					break;
				case RuntimePlatform.Android:
					platform = "android";
					break;
				default:
					platform = "desktop";
					version = -1;
					break;
			}

			// With no current user the user segment stays empty, giving for example
			// "config/android/89//en-US".
			if(PlayerData.currentUser != null)
				user_id = PlayerData.currentUser.user_id;

			// Example: Android, user "u1" and locale "en-US" give "config/android/89/u1/en-US".
			return URL
				.Replace("<platform>", platform)
				.Replace("<version>", version.ToString())
				.Replace("<user_id>", user_id)
				.Replace("<locale>", locale);
		}

		public static void Get(UnityAction<Config> onSuccess, UnityAction<long, string, string> onFail)
		{
			Singleton<ServerAPI>.Instance.SendGet(GetURL(), onSuccess, onFail);
		}

		public static void OnFail(long errorCode, string param, string errorMessage)
		{
			var errorText = "Error";
			// Picks a description for 400, 404 and 426; any other code keeps the generic text.
			switch(errorCode)
			{
				case 400:
					errorText = "invalid request (version is not an int)";
					break;
				case 404:
					errorText = "non-existing platform";
					break;
				case 426:
					errorText = "upgrade required";
					break;
			}
		}
	}
}
