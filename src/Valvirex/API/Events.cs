/*
 * Posts a single typed event with a string payload to the events endpoint. The reply is read into
 * Empty, a class with no members, so its content is discarded. Failures go to OnFail, which does
 * nothing.
 */
using UnityEngine.Events;
using Newtonsoft.Json;

namespace Valvirex.API
{
	public class Events
	{
		public static string URL = "events";

		public class Event
		{
			public string type;
			public string data;
		}

		public static string GetURL() { return URL; }

		public class Empty { }

		private static UnityAction<long, string, string> onFail;

		public static void Post(Event request, UnityAction<Empty> onSuccess)
		{
			Singleton<ServerAPI>.Instance.SendPost(GetURL(), JsonConvert.SerializeObject(request), onSuccess, OnFail);
		}

		public static void OnFail(long errorCode, string param, string errorMessage)
		{
		}
	}
}
