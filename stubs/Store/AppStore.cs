// Stands in for the app store that Unity IAP (UnityEngine.Purchasing) reaches: it answers unpaid.
// It knows no product, so every price is unknown, until a test's own AddProduct gives it one.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public static class AppStore
    {
        static readonly Dictionary<string, string> prices = new Dictionary<string, string>();

        public static void AddProduct(string productId, string localizedPrice)
        {
            prices[productId] = localizedPrice;
        }

        // null for a product the store doesn't know.
        public static string LocalizedPrice(string productId)
        {
            string price;
            return prices.TryGetValue(productId, out price) ? price : null;
        }
    }
}
