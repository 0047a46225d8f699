/*
 * Popup offering one free unit of an item after a rewarded ad. SetData shows the icon for the
 * item, with iid 1 mapping to _icons[0], and remembers the item. BoostByAD requests an ad. A
 * successful result adds one unit to the matching entry of the user's item list and closes the
 * popup. When no rewarded ad is ready, the result handler runs at once with true, so the unit is
 * granted without an ad being shown.
 */
using System;
using System.Collections.Generic;
using NorlaNex;
using UnityEngine;
using UnityEngine.UI;
using NorlaNex.Popup;

public class PopUpIngameItemRewardAD : PopUpForIngame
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
    [SerializeField] List<Image> _icons;
    //-------------------------------------
    //		내부 참조 변수
    //-------------------------------------
    //-------------------------------------
    //		내부 참조 UI
    //-------------------------------------

    #endregion

    #region Protected Overrides
    //-------------------------------------
    //		Initialize
    //-------------------------------------
    ItemInfo _info;
    public void SetData(ItemInfo info)
    {
        // All icons are hidden first so a reused popup shows only the current item's icon. iid
        // must be between 1 and the icon count for the index to be valid.
        _icons.ForEach(x => x.gameObject.SetActive(false));
        _info = info;
        _icons[info.iid - 1].gameObject.SetActive(true);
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

    public void BoostByAD()
    {
        if (Singleton<GoogleMobileAdsManager>.Instance.IsReadyRewardAD())
            Singleton<GoogleMobileAdsManager>.Instance.RewardADRequest(RewardADResult);
        else
            RewardADResult(true);
    }

    private void RewardADResult(bool result)
    {
        // On a failed ad the error is logged and the popup stays open, so the offer can be tried
        // again.
        if (result == false)
        {
            myLog.LogError("광고 보상 획득 실패.");
            return;
        }

        // Uses the same iid - 1 indexing as SetData, so _info must have been set by SetData before
        // this runs.
        DataManager.UserInfo.myInfo.myItemList[_info.iid - 1].UpdateCount(1);

        Close();
    }
    #endregion

    #region 콜백 함수들
    #endregion

    #region 코루틴
    #endregion
}
