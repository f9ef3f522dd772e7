/*
 * Wraps a list of game records into one batch request and posts it to the batch endpoint,
 * expecting a Games reply. MakeList turns each element into a RequestBatch, and Post nests that
 * list under "requests". For example, [a, b] serializes as {"requests":[{"data":a},{"data":b}]}.
 */
using UnityEngine.Events;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
namespace Valvirex.API
{
	public class Batches
	{
		public static string URL = "games_multi";

		public class FinalRequest<T>
		{
			public List<RequestBatch<T>> requests;
		}

		public class RequestBatch<T>
		{
			public T data;
		}

		public static string GetURL() { return URL; }

		public static List<RequestBatch<T>> MakeList<T>(string url, List<T> list)
		{
			return (from element in list select new RequestBatch<T>
			{
				data = element
			}).ToList();
		}

		public static void Post<T>(List<RequestBatch<T>> request, UnityAction<Games> onSuccess, UnityAction<long, string, string> onFail)
		{
			Singleton<ServerAPI>.Instance.SendPost(GetURL(), JsonConvert.SerializeObject(new FinalRequest<T>
			{
				requests = request
			}), onSuccess, onFail);
		}
	}
}
