/*
 * Starter-pack offer popup with a countdown and an in-app purchase. While enabled, it listens to a
 * shared named timer and shows the remaining whole minutes; it closes itself when the timer
 * reaches zero. A successful purchase stops and zeroes the timer, marks the player as a paying
 * starter-pack buyer and grants two hammers, two bombs and 110 cash.
 */
using System.Text;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// 스타터 팩 팝업
/// </summary>
public class PopUpStaterPack : PopUpForIngame
{
    [SerializeField] private Text txtTime;
    /// <summary>
    /// Name of the shared timer that this popup reads and resets.
    /// </summary>
    public static string STATER_PACK_TIMER = "stater_pack_timer";



    private void OnEnable()
    {
        AddTimer();
    }

    private void OnDisable()
    {
        RemoveTimer();
    }

    StringBuilder _timerStrBuilder = new StringBuilder();

    /// <summary>
    /// Adding the listener on enable and removing it on disable means Tick runs only while the
    /// popup is shown. If no timer is registered under the name, nothing is added or removed.
    /// </summary>
    void AddTimer()
    {
        TimeCounter timer = TimeManager.getTimeCounter(STATER_PACK_TIMER);

        if(timer !=null)
            timer.AddIntervalListener(Tick);
    }

    void RemoveTimer()
    {
        TimeCounter timer = TimeManager.getTimeCounter(STATER_PACK_TIMER);
        if(timer !=null)
            timer.RemoveIntervalListener(Tick);
    }

    void Tick(float time)
    {
        // The cast applies before the division: 125.9 seconds becomes 125, and 125 / 60 gives 2
        // minutes.
        int minute = (int) time / 60;

        txtTime.text = TimeManager.MakeTwoDigit(minute, _timerStrBuilder).Append('m').ToString();

        // The label is still written on the final tick before the popup closes.
        if(time <=0)
            Close();
    }

    public void Buy()
    {
        var purchaseAction = "starter_pack";
        Singleton<IAPManager>.Instance.PurchaseItem(purchaseAction, OnPurchaseSuccess, OnPurchaseFail);
    }
    private void OnPurchaseSuccess(IAPModule.IAPSuccessResult result)
    {
        Debug.LogError(" 구매 성공 ");
        Debug.LogError("show blocking End");
        RemoveTimer(); //구매가 이루어지면 타이머는 종료.
        // Sets the shared timer to zero so the offer counts as ended.
        TimeManager.RefreshTime(STATER_PACK_TIMER, 0);
        DataManager.UserInfo.statisticInfo.boughtStartPack = 1;
        DataManager.UserInfo.statisticInfo.isPaymentUser = 1;
        GetReward();

        Close();
    }

    void GetReward()
    {
        var userInfo = DataManager.UserInfo;
        var itemList = userInfo.myInfo.myItemList;

        // The item list is indexed by IID - 1; each of the two items gets 2 more.
        itemList[GameDefine.HAMMER_IID -1].item_cnt +=2;
        itemList[GameDefine.BOMB_IID -1].item_cnt +=2;
        userInfo.EarnCash(110);
    }

    private void OnPurchaseFail(IAPModule.IAPFailResult result)
    {
        Debug.LogError(" 구매 실패 ");
        Debug.LogError("show blocking End");
    }
}
