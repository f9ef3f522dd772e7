/*
 * Fetches a user's progress: the user, the games played and the items offered. Games use short
 * JSON keys that map onto readable field names.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using System;
using Newtonsoft.Json;

namespace Valvirex.API
{
	public class UserProgress
	{
		public static string URL = "users/<user_id>/progress?locale=<locale>";
		public Users.User user;
		public List<Game> games;
		public List<Item> items;

		public class Game
		{
			[JsonProperty("cr_id")]
			public string crozzle_id;
			[JsonProperty("t_id")]
			public string topic_id;
			[JsonProperty("lvl_id")]
			public string level_id;
			public string stars;
			public string score;

			/// <summary>
			/// Any value other than "0", including a missing one, counts as completed.
			/// </summary>
			public bool IsCompleted { get { return stars != "0"; } }
		}

		public class Item
		{
			public string purchase_url;
			public string banner;
			public int gems;
			public int order;
			public string sku;
		}

		public static string GetURL(string userID, string locale) { return URL.Replace("<user_id>", userID).Replace("<locale>", locale); }

		public static void Get(string userid, string locale, UnityAction<UserProgress> onSuccess, UnityAction<long, string, string> onFail, string country_code = "", int played_games = 0)
		{
			var url = GetURL(userid, locale);
			// Example: user "u1", locale "en-US", country "US" and 3 games give
			// "users/u1/progress?locale=en-US&country_code=US&played_games=3". Zero games leaves
			// out that parameter.
			if (country_code != string.Empty)
				url += string.Format("&country_code={0}", country_code);
			if (played_games != 0)
				url += string.Format("&played_games={0}", played_games);

			Singleton<ServerAPI>.Instance.SendGet(url, onSuccess, onFail);
		}

		public static void OnFail(long errorCode, string param, string errorMessage)
		{
		}
	}
}
