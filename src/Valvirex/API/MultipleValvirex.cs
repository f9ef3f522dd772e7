/*
 * Fetches several boards at once by posting their IDs and receives them as a list of CrozzleBoard
 * objects.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using Newtonsoft.Json;
using UnityEngine;

namespace Valvirex.API
{
	public class MultipleValvirex
	{
		private static UnityAction<long, string, string> onFail;
		public static string URL = "multiple-valvirex";
		public List<CrozzleBoard> valvirex;

		public static string GetURL() { return URL; }

		public static void Post(string[] crozzleIDs, UnityAction<MultipleValvirex> onSuccess)
		{
			var url = GetURL();
			// Doubled braces escape the literal ones, so the IDs ["1","2"] give {"crozzle_ids":
			// ["1","2"] }.
			var request = string.Format("{{\"crozzle_ids\": {0} }}", JsonConvert.SerializeObject(crozzleIDs));
			Singleton<ServerAPI>.Instance.SendPost(url, request, onSuccess, OnFail);
		}

		public static void OnFail(long errorCode, string param, string errorMessage)
		{
		}
	}
}
