using System;
using System.Collections.Generic;
using IAPModule;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The game's face of the store: offers the EnumProductList products and the starter pack, and
/// hands purchase results on as IAPModule results.
/// </summary>
public class IAPManager : MonoBehaviour
{
    private const string STARTER_PACK = "starter_pack";

    public bool IsReady
    {
        get { return BillingService.IsInitialized; }
    }

    public void Initialize()
    {
        List<string> productIds = new List<string>(Enum.GetNames(typeof(EnumProductList)));
        if (productIds.Contains(STARTER_PACK) == false)
        {
            productIds.Add(STARTER_PACK);
        }

        BillingService.Initialize(productIds, (bool success) =>
        {
            Debug.Log("IAPManager initialized : " + success);
        });
    }

    /// <summary>
    /// The store's price text for the product, or "" before the store is ready.
    /// </summary>
    public string GetProductMoneyString(string productId)
    {
        Product product = BillingService.GetProduct(productId);
        return product != null ? product.metadata.localizedPriceString : "";
    }

    public void PurchaseItem(string productId, Action<IAPSuccessResult> onSuccess, Action<IAPFailResult> onFailed)
    {
        BillingService.Purchase(productId,
            (PurchaseEventArgs e) =>
            {
                if (onSuccess != null) onSuccess(new UnityIAPSuccessInfo(e));
            },
            (Product product, PurchaseFailureReason reason) =>
            {
                Debug.Log("IAPManager purchase failed : " + productId + " " + reason);
                if (onFailed != null) onFailed(new UnityIAPFailInfo(product, reason));
            });
    }
}
