// Stand-in of the Xamarin.InAppBilling component (Google Play billing): only what the app calls.
// It answers unpaid: a purchase fails unless a test sets PayForTests.
using System;
using Android.Content;

namespace Xamarin.InAppBilling
{
    public class Purchase
    {
        public string OrderId { get; set; }
        public string PackageName { get; set; }
        public string ProductId { get; set; }
        public long PurchaseTime { get; set; }
        public int PurchaseState { get; set; }
        public string DeveloperPayload { get; set; }
        public string PurchaseToken { get; set; }
    }

    public static class ItemType
    {
        public const string Product = "inapp";
    }

    public delegate void OnConnectedDelegate();

    public class InAppBillingServiceConnection
    {
        public InAppBillingServiceConnection(Context context, string publicKey) { }

        public event OnConnectedDelegate OnConnected;

        public InAppBillingHandler BillingHandler { get; private set; }

        public void Connect()
        {
            BillingHandler = new InAppBillingHandler();
            OnConnected?.Invoke();
        }
    }

    public delegate void OnProductPurchasedDelegate(int response, Purchase purchase, string purchaseData, string purchaseSignature);

    public delegate void OnProductPurchaseErrorDelegate(int responseCode, string sku);

    public class InAppBillingHandler
    {
        /// <summary>Set only by tests: the purchases that follow are paid.</summary>
        public static bool PayForTests;

        public event OnProductPurchasedDelegate OnProductPurchased;

        public event OnProductPurchaseErrorDelegate OnProductPurchasedError;

        /// <summary>A paid purchase completes with response 0 (OK); else it fails as cancelled by the user (1).</summary>
        public void BuyProduct(string sku, string itemType, string payload)
        {
            if (!PayForTests)
            {
                OnProductPurchasedError?.Invoke(1, sku);
                return;
            }
            string id = Guid.NewGuid().ToString("N");
            var purchase = new Purchase
            {
                OrderId = "order-" + id,
                PackageName = Android.Device.Current.Package,
                ProductId = sku,
                PurchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                PurchaseState = 0,
                DeveloperPayload = payload,
                PurchaseToken = "token-" + id,
            };
            OnProductPurchased?.Invoke(0, purchase, "", "");
        }

        public bool ConsumePurchase(string token) => true;
    }
}
