using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Purchasing;
using System;
using Valvirex.API;
using Newtonsoft.Json;

public class IAPPurchaser : MonoBehaviour
{
	private float backendDelay = 1f;

	// Invoked when purchase is completed
	public void OnPurchaseCompleted(Product product)
	{
		Singleton<EventManager>.Instance.Invoke<FreezeScreenEvent>(new FreezeScreenEvent(true));

		string analyticsId = string.Empty;
		if(product != null)
		{
			switch (product.definition.id)
			{
				case "consumable.gempack.small":
				case "se.dortetix.valvirex.small_gem_pack":
					analyticsId = "5677071464398848";
					break;
				case "consumable.gempack.medium":
				case "se.dortetix.valvirex.medium_gem_pack":
					analyticsId = "5722939567636480";
					break;
				case "consumable.gempack.large":
				case "se.dortetix.valvirex.large_gem_pack":
					analyticsId = "5196008283701248";
					break;
				default:
					Debug.Log(string.Format("Unrecognized productId \"{0}\"", product.definition.id));
					break;
			}

			string storeId = product.definition.id.Replace("se.dortetix.valvirex.", string.Empty);
            AnalyticsController.LogEventStoreVisit(storeId, "success");

			StartCoroutine(DelayedBackendCall(product, analyticsId));
		}
	}

	// We may use delay to wait for webstore to finish its logic
	public IEnumerator DelayedBackendCall(Product product, string backendProductId)
	{
		yield return new WaitForSeconds(backendDelay);

		Dictionary<string, string> receiptData = JsonConvert.DeserializeObject<Dictionary<string, string>>(product.receipt);
		string json = receiptData[ "Payload" ];
		decimal price = product.metadata.localizedPrice * 100;
		AndroidPayload payload = JsonConvert.DeserializeObject<AndroidPayload>(json);
        Valvirex.API.Purchases.PostItem(
            backendProductId,
            new Valvirex.API.Purchases.ReceiptRequest()
            {
                locale = PlayerData.LongLocale,
                platform = "android",
                receipt = new Valvirex.API.Purchases.Receipt((int)price, product.metadata.isoCurrencyCode, product.definition.id, payload.dictionaryJson()["purchaseToken"], null)
            },
            (user) =>
            {
                #if !UNITY_EDITOR
                Debug.Log(user.purchase.name);
                Debug.Log(user.purchase.purchase_date);
                Debug.Log(user.purchase.purchase_id);
                Debug.Log(user.purchase.purchase_type);
                Debug.Log(user.purchase.user_id);
                #endif

                PlayerData.currentUser.gems = user.user.gems;
				if (Singleton<PointsController>.Instance != null)
				{
					Singleton<PointsController>.Instance.Refresh();
				}

                string storeId = product.definition.id.Replace("se.dortetix.valvirex.", string.Empty);
				AnalyticsController.LogEventIapSuccess(storeId, (double)product.metadata.localizedPrice, product.metadata.isoCurrencyCode);
				Singleton<EventManager>.Instance.Invoke<FreezeScreenEvent>(new FreezeScreenEvent(false));
				Singleton<EventManager>.Instance.Invoke<PurchaseCompletedEvent>(new PurchaseCompletedEvent());
                return;
            },
            (errorCode, param, errorMessage) => // error callback
            {
				string storeId = product.definition.id.Replace("se.dortetix.valvirex.", string.Empty);
				AnalyticsController.LogEventIapFail(storeId, (double)product.metadata.localizedPrice, product.metadata.isoCurrencyCode, errorMessage);
				Singleton<EventManager>.Instance.Invoke<FreezeScreenEvent>(new FreezeScreenEvent(false));
            }
        );
	}

	// Invoked when purchase is failed
	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		Singleton<EventManager>.Instance.Invoke<FreezeScreenEvent>(new FreezeScreenEvent(false));

		Singleton<EventManager>.Instance.Invoke<PurchaseFailedEvent>(new PurchaseFailedEvent());
		
        string storeId = product.definition.id.Replace("se.dortetix.valvirex.", string.Empty);
		AnalyticsController.LogEventStoreVisit(storeId, "fail");

		StartCoroutine(Singleton<ConnectionManager>.Instance.CheckInternetConnection(internetConnection =>
		{
			if(internetConnection)
			{
				Debug.Log(failureReason);
			}
		}));
	}
}

[Serializable]
public class AndroidPayload
{
	public string signature;
	public string json;

	public Dictionary<string, string> dictionaryJson()
	{
		return JsonConvert.DeserializeObject<Dictionary<string, string>>(json.Replace("\\\"", "\""));
	}
}
