/*
 * Popup offering extra moves for a rewarded ad. It only reports the outcome through the public
 * isAdded flag and does not add any moves itself. OnEnable resets the flag each time the popup is
 * enabled. AddByAD requests an ad, and a successful result sets the flag and closes the popup,
 * leaving the flag for other code to read. When no rewarded ad is ready, the result runs at once
 * with true, so isAdded becomes true without an ad being shown.
 */
using NorlaNex;
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopUpIngameMoveRewardAD : PopUpForIngame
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
    public bool isAdded;
    #endregion

    #region inspector References

    //-------------------------------------
    //		외부 참조 변수
    //-------------------------------------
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

    private void OnEnable()
    {
        isAdded = false;
    }

    //-------------------------------------
    //		로비에서 뒤로가기
    //-------------------------------------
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

    public void AddByAD()
    {

        if (Singleton<GoogleMobileAdsManager>.Instance.IsReadyRewardAD())
            Singleton<GoogleMobileAdsManager>.Instance.RewardADRequest(RewardADResult);
        else
            RewardADResult(true);
    }

    private void RewardADResult(bool result)
    {
        // A failed ad logs an error and leaves the popup open with isAdded still false.
        if (result == false)
        {
            myLog.LogError("광고 보상 획득 실패.");
            return;
        }

        // The flag is set before Close, so it already reads true by the time any close handling
        // runs.
        isAdded = true;
        Close();
    }
    #endregion

    #region 콜백 함수들
    #endregion

    #region 코루틴
    #endregion
}
