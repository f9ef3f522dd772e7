/*
 * Requests the set of boards for a user in a locale by posting the topic IDs to reroll, and
 * receives a list of CrozzleBoard. The URL template always asks for the new board version.
 * Optional level and size values are appended as further query parameters.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Valvirex.API
{
	public class UserValvirex
	{
		public static string URL = "users/<user_id>/valvirex?locale=<locale>&force_new_version=true";

		public List<CrozzleBoard> valvirex;

		public class UserValvirexRequest
		{
			public List<string> reroll_topic_ids;
		}

		public static string GetURL(string userID, string locale) { return URL.Replace("<user_id>", userID).Replace("<locale>", locale); }

		public static void Post(string userid, string locale, UserValvirexRequest request, UnityAction<UserValvirex> onSuccess, UnityAction<long, string, string> onFail, string level_id = "", int height = 0, int width = 0)
		{
			var url = GetURL(userid, locale);
			// Same rules as RerollValvirex.Post: level "01-01-01" or empty is dropped, and zero
			// sizes are omitted.
			if(level_id != string.Empty && level_id != "01-01-01")
				url += string.Format("&level_id={0}", level_id);
			if(height != 0)
				url += string.Format("&height={0}", height);
			if(width != 0)
				url += string.Format("&width={0}", width);

			// The request object is serialized whole, so a null request is sent as the JSON
			// literal null.
			Singleton<ServerAPI>.Instance.SendPost(url, JsonConvert.SerializeObject(request), onSuccess, onFail);
		}

		public static void OnFail(long errorCode, string param, string errorMessage)
		{
		}
	}
}
