/*
 * Adapts Unity IAP purchase callbacks to the module's success and failure result types. The
 * success wrapper reads receipt, currency, localized price and product ID from the purchased
 * product in the event args, while the failure wrapper holds the product and reason.
 */
using UnityEngine.Purchasing;

namespace IAPModule
{
    public class UnityIAPSuccessInfo : IAPSuccessResult
    {
        public PurchaseEventArgs args;
        public UnityIAPSuccessInfo(PurchaseEventArgs e)
        {
            args = e;
        }

        public string GetReceipt()
        {
            return args.purchasedProduct.receipt;
        }

        public string GetIsoCurrencyCode()
        {
            return args.purchasedProduct.metadata.isoCurrencyCode;
        }

        /// <summary>
        /// The price is in the store's local currency; read it together with GetIsoCurrencyCode.
        /// </summary>
        public decimal GetLocalizedPrice()
        {
            return args.purchasedProduct.metadata.localizedPrice;
        }

        public string GetProductID()
        {
            return args.purchasedProduct.definition.id;
        }
    }


    public class UnityIAPFailInfo : IAPFailResult
    {
        public Product product;
        public PurchaseFailureReason reason;


        public UnityIAPFailInfo(Product item, PurchaseFailureReason r)
        {
            product = item;
            reason = r;
        }

        /// <summary>
        /// Returns the enum member's name, such as UserCancelled, rather than its numeric value.
        /// </summary>
        public string GetReason()
        {
            return reason.ToString();
        }
    }
}
