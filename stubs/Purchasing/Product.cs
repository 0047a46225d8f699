// Stand-in for Unity Purchasing's product types, as the billing stand-in hands them out.
namespace UnityEngine.Purchasing
{
    public class ProductDefinition
    {
        public string id;
    }

    public class ProductMetadata
    {
        public string isoCurrencyCode;
        public decimal localizedPrice;
        public string localizedPriceString;
    }

    /// <summary>
    /// Unity's Product also has transactionID, hasReceipt and more; this has three.
    /// </summary>
    public class Product
    {
        public string receipt;
        public ProductMetadata metadata;
        public ProductDefinition definition;
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ProductUnavailable,
        PaymentDeclined
    }
}
