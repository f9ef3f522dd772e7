/*
 * Requests the available locales, each with a name and a code, and delivers them as a Locales
 * object. Failures reach OnFail, which does nothing, so a failed request produces no callback to
 * the caller.
 */
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine;

namespace Valvirex.API
{
	public class Locales
	{
		public static string URL = "locales";
		private static UnityAction<long, string, string> onFail;
		public List<Locale> locales;

		public class Locale
		{
			public string name;
			public string code;
		}

		public static string GetURL() { return URL; }

        public static void Get(UnityAction<Locales> onSuccess)
		{
			Singleton<ServerAPI>.Instance.SendGet(GetURL(), onSuccess, OnFail);
		}

		public static void OnFail(long errorCode, string param, string errorMessage)
		{
		}
	}
}
