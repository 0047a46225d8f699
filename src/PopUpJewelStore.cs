/*
 * Sells jewel packs through the IAP manager and credits them when a purchase completes. The popup
 * slides in from one screen height above and out to one screen height below, with colliders on
 * only after the slide-in. OnPurchase shows the loading blocker, and both purchase callbacks close
 * it again.
 */
using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;

public class PopUpJewelStore : DefaultPopup
{
    [SerializeField]
    Text text60, text110, text230, text500;

    public override void Awake()
    {
        base.Awake();

        startPos = new Vector3(0, Screen.height, 0);

        //스토어로 부터 받아온 값으로 현재 적용된 가격 설정
        text60.text = Singleton<IAPManager>.Instance.GetProductMoneyString(EnumProductList.jewel_60.ToString());
        text110.text = Singleton<IAPManager>.Instance.GetProductMoneyString(EnumProductList.jewel_150.ToString());
        text230.text = Singleton<IAPManager>.Instance.GetProductMoneyString(EnumProductList.jewel_500.ToString());
        text500.text = Singleton<IAPManager>.Instance.GetProductMoneyString(EnumProductList.jewel_1300.ToString());
    }

    public override void PlayPopupInAnimation()
    {
        // Slides to the local origin over 0.5s with OutExpo, and colliders come back only once the
        // slide ends; the base animation is not called.
        base.transform.DOLocalMove(new Vector3(0, 0, 0), 0.5f)
            .SetEase(Ease.OutExpo)
            .OnComplete(EnableColliders);
    }

    public override Sequence PlayPopupOutAnimation()
    {
        // The caller receives the sequence, which disables colliders only after the 0.4s move.
        Vector3 endPos = new Vector3(0, -Screen.height, 0);

        Sequence sequence = DOTween.Sequence();

        sequence.Append(
            base.transform.DOLocalMove(endPos, 0.4f));

        sequence.AppendCallback(
            DisableColliders);

        return sequence;
    }

    /// <summary>
    /// jewelType is the button index: 0 gives 60 jewels, 1 gives 150, 2 gives 500 and 3 gives 1300,
    /// each with the product of that amount.
    /// </summary>
    public void OnPurchase(int jewelType)
    {
        string productID = "";
        int jewelCount = 0;

        switch (jewelType)
        {
            case 0:
                productID = EnumProductList.jewel_60.ToString();
                jewelCount = 60;
                break;

            case 1:
                productID = EnumProductList.jewel_150.ToString();
                jewelCount = 150;
                break;

            case 2:
                productID = EnumProductList.jewel_500.ToString();
                jewelCount = 500;
                break;

            case 3:
                productID = EnumProductList.jewel_1300.ToString();
                jewelCount = 1300;
                break;

            // Any other index returns before the blocker is shown, so nothing is bought.
            default:
                return;
        }

        Singleton<UILoadingBlocker>.Instance.ShowLoadingBlocker();

        // jewelCount is captured by the lambda, so success credits the amount chosen for this
        // call.
        Singleton<IAPManager>.Instance.PurchaseItem(productID, result =>
        {
            OnPurchaseSuccess(result, jewelCount);
        },
        OnPurchaseFail);
    }

    /// <summary>
    /// Sets the paying-user flag to 1 on every success, then closes the popup.
    /// </summary>
    void OnPurchaseSuccess(IAPModule.IAPSuccessResult result, int jewelCount)
    {
        Debug.Log(" 구매 성공 ");

        Singleton<UILoadingBlocker>.Instance.CloseLoadingBlocker();

        Debug.LogError("show blocking End");

        //캐쉬 (획득 처리)       ( 캐시 1 = 유료 재화 1 ) 
        DataManager.UserInfo.EarnCash(jewelCount);

        //ui 캐쉬 갱신
        UILobbyMain.Instance.UpdateUIInfo();

        //유저 지불율 최초 1회만
        DataManager.UserInfo.statisticInfo.isPaymentUser = 1;

        Close();
    }

    /// <summary>
    /// Failure only removes the blocker; nothing is credited and the store stays open.
    /// </summary>
    void OnPurchaseFail(IAPModule.IAPFailResult result)
    {
        Singleton<UILoadingBlocker>.Instance.CloseLoadingBlocker();
    }
}
