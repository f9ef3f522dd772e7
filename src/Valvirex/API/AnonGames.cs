/*
 * Serializes a game request to JSON with Newtonsoft and posts it to anon_games through ServerAPI.
 * The reply goes to onSuccess as Games, and failures reach an empty handler.
 */
using UnityEngine;
using UnityEngine.Events;
using Newtonsoft.Json;

namespace Valvirex.API {
    public class AnonGames {
        public static string URL = "anon_games";
        public static string GetURL ()
        {
            return URL;
        }

        public static void Post (Games.GameRequest request, UnityAction<Games> onSuccess)
        {
            // The request object is sent as a JSON string body.
            Singleton<ServerAPI>.Instance.SendPost<Games> (GetURL(), JsonConvert.SerializeObject(request),onSuccess, OnFail);
        }

        public static void OnFail (long errorCode, string param, string errorMessage){
        }
    }
}
