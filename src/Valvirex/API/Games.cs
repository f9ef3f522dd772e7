/*
 * Posts the result of a finished game and receives the updated user and the stored game record.
 * Newtonsoft serializes GameRequest whole, including its computed properties. The body therefore
 * carries the score twice, as "score" and "stars", plus the current long locale.
 */
using UnityEngine.Events;
using Newtonsoft.Json;

namespace Valvirex.API
{
	public class Games
	{
		public Users.User user;
		public Game game;

		public class Game
		{
			public string game_id;
			public string result;
			public string play_time;
			public int duration;
			public string crozzle_id;
			public string user_id;
		}

		public class GameRequest
		{
			public string crozzle_id;
			public string user_id;
			public int score;
			public int duration;
			public int moves;
			public int game_type;
			public string play_time;
			public Record records;
			public string git_hash;
			public string level_id;

			public int stars { get { return score; } }
			public string locale { get { return PlayerData.LongLocale; } }
		}

		public class Record
		{
			public int time;
			/// <summary>
			/// Each new Record starts with a fixed time value, which is sent unless the caller
			/// changes it.
			/// </summary>
			public Record()
			{
				time = 1234321;
			}
		}

		public static string URL = "games";

		public static string GetURL() { return URL; }

		public static void Post(GameRequest request, UnityAction<Games> onSuccess, UnityAction<long, string, string> onFail)
		{
			Singleton<ServerAPI>.Instance.SendPost(GetURL(), JsonConvert.SerializeObject(request), onSuccess, onFail);
		}

		public static void OnFail(long errorCode, string param, string errorMessage)
		{
		}
	}
}
