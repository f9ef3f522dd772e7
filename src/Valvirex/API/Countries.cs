/*
 * Requests the list of countries, each with a name and a code, and delivers it as a Countries
 * object. Failures go to OnFail, which does nothing, so callers hear only of success.
 */
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine;

namespace Valvirex.API
{
	public class Countries
	{
		public static string URL = "countries";
		private static UnityAction<long, string, string> onFail;
		public List<Country> countries;

		public class Country
		{
			public string name;
			public string code;
		}

		public static string GetURL() { return URL; }

        public static void Get(UnityAction<Countries> onSuccess)
		{
			Singleton<ServerAPI>.Instance.SendGet(GetURL(), onSuccess, OnFail);
		}

		public static void OnFail(long errorCode, string param, string errorMessage)
		{
		}
	}
}
