/*
 * Fetches the list of maps, each with a link, a display order and a name. Failures reach OnFail,
 * which does nothing, so the caller sees only successful replies.
 */
using UnityEngine.Events;
using System.Collections.Generic;

namespace Valvirex.API
{
	public class Maps
	{
		public List<Element> maps;
		private static UnityAction<long, string, string> onFail;
		public static string URL = "maps";

		public class Element
		{
			public string link;
			public int order;
			public string name;
		}

		public static string GetURL() { return URL; }

		public static void Get(UnityAction<Maps> onSuccess)
		{
			Singleton<ServerAPI>.Instance.SendGet(GetURL(), onSuccess, OnFail);
		}

		public static void OnFail(long errorCode, string param, string errorMessage)
		{
		}
	}
}
