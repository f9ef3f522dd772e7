/*
 * Records purchases and sends store receipts to the server, receiving the purchase and the updated
 * user. Every call goes through ServerAPI to a URL whose last segment names the purchase type.
 */
using UnityEngine;
using UnityEngine.Events;
using Newtonsoft.Json;

namespace Valvirex.API
{
	public class Purchases
	{
		public static string URL = "purchase/<purchase_type>";
		public Purchase purchase;
		public Users.User user;
		private static UnityAction<long, string, string> onFail;

		public class Purchase
		{
			public string purchase_id;
			public string purchase_type;
			public string user_id;
			public string purchase_date;
			public string name;
		}

		public class ReceiptRequest
		{
			public string locale;
			public string platform;
			public Receipt receipt;
		}

		public class Receipt
		{
			public int cost;
			public string currency;
			public string product_id;
			public string token;
			/// <summary>
			/// Serialized under the hyphenated key "receipt-data", which a C# field name cannot
			/// hold.
			/// </summary>
			[JsonProperty("receipt-data")]
			public string receipt_data;

			public Receipt(int cost, string currency, string product_id, string token, string receipt_data)
			{
				this.cost = cost;
				this.currency = currency;
				this.product_id = product_id;
				this.token = token;
				this.receipt_data = receipt_data;
			}
		}

		public static string GetURL(string purchaseType) { return URL.Replace("<purchase_type>", purchaseType); }

		public static void Get(string purchaseType, UnityAction<Purchases> onSuccess)
		{
			// No failure callback is passed, so a failed request reports nothing back.
			Singleton<ServerAPI>.Instance.SendGet(GetURL(purchaseType), onSuccess, null);
		}

		public static void Post(string purchaseType, UnityAction<Purchases> onSuccess)
		{
			// Passing null as the body makes ServerAPI send the POST without a JSON body.
			Singleton<ServerAPI>.Instance.SendPost(GetURL(purchaseType), null, onSuccess, OnFail);
		}
        public static void PostItem(string itemID, ReceiptRequest receiptRequest, UnityAction<Purchases> onSuccess, UnityAction<long, string, string> onFail)
        {
            // GetURL with an empty type yields "purchase/", so item "42" posts to
            // "purchase/item/42" with the receipt as JSON.
            Singleton<ServerAPI>.Instance.SendPost( GetURL(string.Empty) + "item" + "/" + itemID, JsonConvert.SerializeObject(receiptRequest), onSuccess, onFail);
        }

        public static void OnFail(long errorCode, string param, string errorMessage)
		{
		}
	}
}
