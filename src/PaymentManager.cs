/*
 * Guards jewel purchases. CheckJewel returns false and opens the jewel store popup when cash is
 * below the price, and SpendJewel deducts the amount. Callers therefore check first, then spend.
 */
using NorlaNex.Popup;


public class PaymentManager : Singleton<PaymentManager>
{
    public bool CheckJewel(int jewel)
    {
        if (DataManager.UserInfo.myInfo.cash < jewel)
        {
            PopUpJewelShop();
            return false;
        }

        return true;
    }

    public void SpendJewel(int jewel)
    {
        DataManager.UserInfo.SpendCash(jewel);
    }

    void PopUpJewelShop()
    {
        var ppp = PopupManager.Instance.ShowPopup(PopupLibrary.Instance.PopUpJewelStore);
        var popup = ppp.GetComponent<PopUpJewelStore>();
    }
}
