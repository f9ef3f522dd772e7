/*
 * Asks the server for replacement boards for a user by posting the topic pool and a difficulty
 * flag, and receives a list of CrozzleBoard. Optional level, height and width values become extra
 * query parameters.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Valvirex.API
{
	public class RerollValvirex
	{
		public static string URL = "users/<user_id>/valvirex_reroll?locale=<locale>";

		public List<CrozzleBoard> valvirex;
		public class RerollRequest
		{
			public List<string> topic_ids_in_pool;
			public bool is_extra_hard;
		}

		public static string GetURL(string userID, string locale) { return URL.Replace("<user_id>", userID).Replace("<locale>", locale); }

		public static void Post(string userid, string locale, RerollRequest request, UnityAction<RerollValvirex> onSuccess, UnityAction<long, string, string> onFail, string level_id = "", int height = 0, int width = 0)
		{
			var url = GetURL(userid, locale);
			// Parameters are appended with "&" because the template already starts the query.
			// Example: level "02-03-01", height 5 and width 0 give
			// "users/u1/valvirex_reroll?locale=en-US&level_id=02-03-01&height=5".
			if (level_id != string.Empty && level_id != "01-01-01")
				url += string.Format("&level_id={0}", level_id);
			if (height != 0)
				url += string.Format("&height={0}", height);
			if (width != 0)
				url += string.Format("&width={0}", width);

			Singleton<ServerAPI>.Instance.SendPost(url, JsonConvert.SerializeObject(request), onSuccess, onFail);
		}

		public static void OnFail(long errorCode, string param, string errorMessage)
		{
		}
	}
}
