using UnityEngine;
using UnityEngine.Purchasing;

namespace CompleteProject
{
    /// <summary>
    /// In-app products as the app store shows them.
    /// </summary>
    public class PurchasesManager : MonoBehaviour
    {
        /// <summary>
        /// The store's price for the product, "?" while the store gives none.
        /// </summary>
        public string GetProductPrice(string productId)
        {
            string price = AppStore.LocalizedPrice(productId);
            return string.IsNullOrEmpty(price) ? "?" : price;
        }
    }
}
