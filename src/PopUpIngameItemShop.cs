/*
 * Item purchase popup. SetData looks up the item by id (iid 1 is myItemList[0]) and passes it,
 * with the entry's position, to every ItemShopItem. It then sets the title and description. Any
 * entry's COMPLETE closes the popup through AfterBuyClose, which avoids the overridden Close.
 * Closing any other way opens PopUpIngameItemRewardAD for the same item when the user is at level
 * 50 or above and isPaymentUser is 0.
 */
using System.Collections.Generic;
using NorlaNex;
using NorlaNex.Popup;
using UnityEngine;
using UnityEngine.UI;

public class PopUpIngameItemShop : PopUpForIngame
{
    #region 내부 변수들

    //-------------------------------------
    //	내부 Path
    //-------------------------------------
    //-------------------------------------
    //	내부 클래스
    //-------------------------------------
    //-------------------------------------
    //	Enum 변수들
    //-------------------------------------
    //-------------------------------------
    //	대체 변수들
    //-------------------------------------
    //-------------------------------------
    //		External 연결
    //-------------------------------------
    //-------------------------------------
    //private 변수들
    //-------------------------------------
    #endregion

    #region inspector References

    //-------------------------------------
    //		외부 참조 변수
    //-------------------------------------

    //-------------------------------------
    //		내부 참조 변수
    //-------------------------------------
    [SerializeField] List<ItemShopItem> items;
    [SerializeField] Text txtDesc;
    [SerializeField] Text txtTitle;

    //-------------------------------------
    //		내부 참조 UI
    //-------------------------------------

    #endregion

    #region Protected Overrides
    //-------------------------------------
    //		Initialize
    //-------------------------------------
    ItemInfo _currentInfo;
    public void SetData(int iid)
    {
        ItemInfo info = DataManager.UserInfo.myInfo.myItemList[iid - 1];
        _currentInfo = info;
        var count = 0;

        foreach (var item in items)
        {
            item.SetData(info, count);

            // Each entry gets its own listener, which removes itself on its first COMPLETE. The
            // other entries' listeners stay attached, and every SetData call adds a new set.
            EventDispatcher.ListenerDelegate callBack = null;
            callBack = (type) =>
                                  {
                                      item.RemoveEventListener(EventDispatcher.COMPLETE, callBack);
                                      AfterBuyClose();
                                  };
            item.AddEventListener(EventDispatcher.COMPLETE, callBack);
            count++;
        }

        txtTitle.text = info.name;
        txtDesc.text = info.desc;
    }

    /// <summary>
    /// The base close runs first, then the ad offer opens. _currentInfo must come from an earlier
    /// SetData for the offer to show the right item.
    /// </summary>
    public override void Close()
    {
        base.Close();
        if (DataManager.UserInfo.myInfo.current_game_level >= 50 &&
            DataManager.UserInfo.statisticInfo.isPaymentUser == 0)
        {
            PopupManager.Instance
                        .ShowPopup(PopupLibrary.Instance.PopUpIngameItemRewardAD)
                        .GetComponent<PopUpIngameItemRewardAD>()
                        .SetData(_currentInfo);
        }
    }

    public void AfterBuyClose()
    {
        // Calls the base Close directly, skipping this class's override, so a completed purchase
        // never leads to the ad offer.
        base.Close();
    }
    //-------------------------------------
    //		애니메이션
    //-------------------------------------
    #endregion

    #region Public 함수들
    //-------------------------------------
    //		GameManager 참조 
    //-------------------------------------
    #endregion

    #region Private 함수들

    #endregion

    #region 콜백 함수들
    #endregion

    #region 코루틴
    #endregion
}
