// Stand-in of the Xamarin.InAppBilling component (Google Play billing): only what the app calls.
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
}
