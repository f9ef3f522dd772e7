/*
 * Fetches one board by ID. When the request fails, it rebuilds the reply from boards already held
 * locally, so onSuccess runs on both paths.
 */
using UnityEngine.Events;

namespace Valvirex.API
{
	public class Valvirex
	{
		public static string URL = "valvirex/<crozzle_id>?force_new_version=true";
		public CrozzleBoard crozzle;

		public static string GetURL(string crozzleID) { return URL.Replace("<crozzle_id>", crozzleID); }

		public static void Get(string crozzleID, UnityAction<Valvirex> onSuccess)
		{
			var url = GetURL(crozzleID);
			Singleton<ServerAPI>.Instance.SendGet(url, onSuccess, (errorCode, param, errorMessage)=> 
			{
				// crozzleID must parse as a long here, or this fallback throws. The player's
				// boards are searched first, then the reroll boards for the current locale; if
				// neither holds the ID, crozzle is null.
				var id = long.Parse(crozzleID);
                var rerollBoards = Singleton<NoResourceLoader>.Instance.RerollValvirex[PlayerData.LongLocale].valvirex;
				var board = PlayerData.valvirex.Find((CrozzleBoard candidate) => candidate.crozzle_id == id);
				if (board == null)
					board = rerollBoards.Find((CrozzleBoard candidate) => candidate.crozzle_id == id);

                var crozz = new Valvirex() { crozzle = board };
                onSuccess.Invoke(crozz);
            }
            );
		}

		public static void OnFail(long errorCode, string param, string message)
		{
		}
	}
}
