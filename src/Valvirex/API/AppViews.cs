/*
 * Fetches the store view for a country with a GET through ServerAPI. The reply is parsed as Items
 * rather than AppViews, and failures go to an empty handler.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Newtonsoft.Json;

namespace Valvirex.API
{
    public class AppViews {
        public List<UserProgress.Item> items;

        /// <summary>
        /// "&lt;country_code&gt;" is a placeholder that GetURL fills in.
        /// </summary>
        public static string URL = "store-view?country_code=<country_code>";
        public static string GetURL (string country_code)
        {
            // Replaces the placeholder with the code as given, so "US" yields
            // "store-view?country_code=US".
            return URL.Replace("<country_code>", country_code);
        }

        public static void Get (string country_code, UnityAction<Items> onSuccess)
        {
            Singleton<ServerAPI>.Instance.SendGet<Items> (GetURL(country_code), onSuccess, OnFail);
        }

        public static void OnFail (long errorCode, string param, string errorMessage){
        }
    }
}
