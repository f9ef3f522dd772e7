/*
 * Fetches the key/value text table for one locale. GetURL puts the locale into the path, so
 * "en-US" gives "localizations/en-US". On failure only a log line is written, and the caller's
 * callback never runs.
 */
using UnityEngine.Events;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Valvirex.API
{
	public class Localizations
	{
		public static string URL = "localizations/<locale>";
		private static UnityAction<long, string, string> onFail;
		public List<Localization> localizations;

		public class Localization
		{
			public string key;
			public string value;
		}

		public static string GetURL(string locale) { return URL.Replace("<locale>", locale); }

        public static void Get(string locale, UnityAction<Localizations> onSuccess)
		{
			Singleton<ServerAPI>.Instance.SendGet(GetURL(locale), onSuccess, OnFail);
		}

		public static void OnFail(long errorCode, string param, string errorMessage)
		{
			Debug.Log("LocalizationsAPI: FAIL");
		}
	}
}
