// Stand-in for Unity IAP (UnityEngine.Purchasing): the store panel's codeless IAP buttons and the billing
// service behind them. Billing answers unpaid: a tap fails the purchase. Only a test's own call of
// IAPButton.CompletePurchase makes a purchase complete, with a receipt whose token the test chooses.
using System;
using UnityEngine.Events;

namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason { PaymentDeclined = 5 }

    public class ProductDefinition { public string id { get; internal set; } }
    public class ProductMetadata
    {
        public decimal localizedPrice { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public string receipt { get; internal set; }
    }

    /// <summary>A codeless IAP button: a tap asks billing for the product.</summary>
    [RequireComponent(typeof(UnityEngine.UI.Button))]
    public class IAPButton : MonoBehaviour
    {
        [Serializable] public class OnPurchaseCompletedEvent : UnityEvent<Product> { }
        [Serializable] public class OnPurchaseFailedEvent : UnityEvent<Product, PurchaseFailureReason> { }

        public string productId;
        public decimal price = 0.99m;
        public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();
        public OnPurchaseFailedEvent onPurchaseFailed = new OnPurchaseFailedEvent();

        void Start() => GetComponent<UnityEngine.UI.Button>().onClick.AddListener(Purchase);

        Product Product(string receipt) => new Product
        {
            definition = new ProductDefinition { id = productId },
            metadata = new ProductMetadata { localizedPrice = price, isoCurrencyCode = "EUR" },
            receipt = receipt,
        };

        void Purchase()
        {
            Debug.Log($"[billing] purchase {productId}: declined (unpaid)");
            onPurchaseFailed.Invoke(Product(null), PurchaseFailureReason.PaymentDeclined);
        }

        /// <summary>For tests only: billing completes the purchase with a Google Play style receipt.</summary>
        public void CompletePurchase(string purchaseToken)
        {
            string Quote(string s) => System.Text.Json.JsonSerializer.Serialize(s);
            var inner = "{\"productId\":" + Quote(productId) + ",\"purchaseToken\":" + Quote(purchaseToken) + "}";
            var payload = "{\"json\":" + Quote(inner) + ",\"signature\":\"test\"}";
            var receipt = "{\"Store\":\"GooglePlay\",\"TransactionID\":" + Quote(purchaseToken) + ",\"Payload\":" + Quote(payload) + "}";
            Debug.Log($"[billing] purchase {productId}: completed");
            onPurchaseComplete.Invoke(Product(receipt));
        }
    }
}
