/*
 * Shows one purchasable item bundle in the shop and handles buying it. SetData records the item,
 * shows its icon and picks one of three bundles for the count and price labels. Buy checks and
 * spends jewels, adds the bundle count to the item, then raises COMPLETE. SetData must run before
 * Buy, or price and count stay 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemShopItem : EventDispatcher
{
    [SerializeField] private int iid;
    [SerializeField] private List<GameObject> _itemIcons;
    [SerializeField] private Text _txtCount;
    [SerializeField] private Text _txtPrice;
    private int price;
    private int count;
    private ItemInfo _itemInfo;

    /// <summary>
    /// Hides every icon whenever the object is enabled, so that SetData leaves exactly one visible.
    /// </summary>
    private void OnEnable()
    {
        foreach (var go in _itemIcons)
        {
            go.SetActive(false);
        }
    }

    /// <summary>
    /// index chooses the bundle: 0, 1 or 2. Any other value leaves the labels, price and count as
    /// the previous call set them.
    /// </summary>
    public void SetData(ItemInfo info, int index)
    {
        _itemInfo = info;
        // iid is 1-based: iid 3 shows _itemIcons[2].
        _itemIcons[info.iid - 1].SetActive(true);
        if (index == 0)
        {
            _txtCount.text = "X" + info.bundle_1_cnt;
            _txtPrice.text = info.bundle_1_price.ToString();
            price = info.bundle_1_price;
            count = info.bundle_1_cnt;
        }
        else if (index == 1)
        {
            _txtCount.text = "X" + info.bundle_2_cnt;
            _txtPrice.text = info.bundle_2_price.ToString();
            price = info.bundle_2_price;
            count = info.bundle_2_cnt;
        }
        else if (index == 2)
        {
            _txtCount.text = "X" + info.bundle_3_cnt;
            _txtPrice.text = info.bundle_3_price.ToString();
            price = info.bundle_3_price;
            count = info.bundle_3_cnt;
        }
    }

    public void Buy()
    {
        // With too few jewels Buy returns silently: nothing is spent, counted or dispatched.
        if (Singleton<PaymentManager>.Instance.CheckJewel(price) == false)
        {
            return;
        }

        Singleton<PaymentManager>.Instance.SpendJewel(price);

        // Raises the item's stock by the bundle count cached by SetData, then tells listeners the
        // purchase finished.
        _itemInfo.UpdateCount(count);
        DispatchEvent(COMPLETE);
    }
}
