/*
 * Fetches the store items offered for one country, each with a tier, a gem count and a store SKU.
 */
using UnityEngine.Events;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Valvirex.API
{
	public class Items
	{
		public List<Item> items;
		private static UnityAction<long, string, string> onFail;
		public static string URL = "items?country=<country_code>";

		public class Item
		{
			public string banner;
			public string country_code;
			public int tier;
			public string item_id;
			public int gems;
			public string sku;
		}

		/// <summary>
		/// Example: country_code "US" gives "items?country=US"; the code is inserted as given,
		/// without URL escaping.
		/// </summary>
		public static string GetURL(string country_code) { return URL.Replace("<country_code>", country_code); }

		public static void Get(string country_code, UnityAction<Items> onSuccess)
		{
			// Failures go to OnFail, which takes no action.
			Singleton<ServerAPI>.Instance.SendGet(GetURL(country_code), onSuccess, OnFail);
		}

		public static void OnFail(long errorCode, string param, string errorMessage)
		{
		}
	}
}
