// Stand-in for the store behind Unity Purchasing: a small catalogue that answers unpaid unless a test sets Paying.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Purchasing
{
    public static class BillingService
    {
        // False: every purchase fails with PaymentDeclined. Only a test's own call sets it true.
        public static bool Paying;
        public static readonly List<string> Log = new List<string>();
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Prices here are fixed, and GetProduct gives every product in USD, where a real store
        /// prices by the player's account and country.
        /// </summary>
        static readonly Dictionary<string, decimal> catalogue = new Dictionary<string, decimal>
        {
            { "jewel_60", 0.99m }, { "jewel_150", 1.99m }, { "jewel_500", 4.99m }, { "jewel_1300", 9.99m }, { "starter_pack", 2.99m }
        };
        static readonly HashSet<string> offered = new HashSet<string>();
        static int lastTransaction;

        public static void Initialize(IEnumerable<string> productIds, Action<bool> onInitialized)
        {
            var ids = new List<string>(productIds);
            Log.Add("Initialize " + string.Join(",", ids));
            Engine.Post(() =>
            {
                foreach (var id in ids)
                    if (catalogue.ContainsKey(id))
                        offered.Add(id);
                IsInitialized = true;
                onInitialized?.Invoke(true);
            });
        }

        // Null before initialization or for a product the store does not offer.
        public static Product GetProduct(string productId)
        {
            if (!IsInitialized || productId == null || !offered.Contains(productId))
                return null;
            decimal price = catalogue[productId];
            return new Product
            {
                definition = new ProductDefinition { id = productId },
                metadata = new ProductMetadata
                {
                    isoCurrencyCode = "USD",
                    localizedPrice = price,
                    localizedPriceString = "$" + price.ToString("0.00", CultureInfo.InvariantCulture)
                }
            };
        }

        public static void Purchase(string productId, Action<PurchaseEventArgs> onPaid, Action<Product, PurchaseFailureReason> onFailed)
        {
            Log.Add("Purchase " + productId + (Paying ? " paid" : " unpaid"));
            var product = GetProduct(productId);
            bool initialized = IsInitialized;
            bool paying = Paying;
            Engine.Post(() =>
            {
                if (!initialized)
                    onFailed?.Invoke(product, PurchaseFailureReason.PurchasingUnavailable);
                else if (product == null)
                    onFailed?.Invoke(null, PurchaseFailureReason.ProductUnavailable);
                else if (!paying)
                    onFailed?.Invoke(product, PurchaseFailureReason.PaymentDeclined);
                else
                {
                    // The receipt keeps the Store, TransactionID and Payload keys of Unity's
                    // receipts, but the ID is a per-run counter and the Payload is the product id,
                    // not store data.
                    product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + (++lastTransaction) + "\",\"Payload\":\"" + productId + "\"}";
                    onPaid?.Invoke(new PurchaseEventArgs { purchasedProduct = product });
                }
            });
        }
    }
}
