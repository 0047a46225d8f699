/*
 * Shows or hides the lobby starter pack button and drives its countdown label. Start decides
 * visibility once, and if the button is shown it attaches Tick to a shared one-hour TimeManager
 * counter. When that counter reaches zero, Tick records the day in user statistics, which hides
 * the button for the rest of that day. OnDisable detaches the listener.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text;

using NorlaNex.Popup;

public class LobbyStaterPackButton : MonoBehaviour 
{
    [SerializeField]
    Text txtTime;

    bool _isTimeComplete = false;

    void Start()
    {
        if (CheckEnableUser())
        {
            this.gameObject.SetActive(true);
            AddStarterPackTimer();
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }

    public void PopUpStarterPack()
    {
        PopupManager.Instance.ShowPopup(PopupLibrary.Instance.PopUpStaterPack);
    }

    //스타터팩 타이머 끝
    void OnDisable()
    {
        RemoveStarterPackTimer();
    }

    bool CheckEnableUser()
    {
        // Only the day of the month is compared, so a close recorded on the 5th also blocks the
        // 5th of the next month.
        bool isCloseForOneDay = DataManager.UserInfo.statisticInfo.starter_back_last_close_day != DateTime.Now.Day; //하루동안 닫기를 눌렀음.
        bool isLevelEnough = DataManager.UserInfo.myInfo.current_game_level >= 24; // 레벨 만족해서 팝업을 띄워줬음.

        bool isBoughtMove = DataManager.UserInfo.statisticInfo.boughtMove == 1;
        bool isMoveBought = DataManager.UserInfo.statisticInfo.boughtStartPack == 1;// 우편함에서 구매(한번도 구매하지 않았으면)
        bool rootCond = isCloseForOneDay && !_isTimeComplete && !isMoveBought; //스타터팩을 보여줘야 되는 경우.


        // && binds tighter than ||, so this equals rootCond && (isLevelEnough || isBoughtMove).
        return rootCond && isLevelEnough || rootCond && isBoughtMove;
    }

    void AddStarterPackTimer()
    {
        // The counter is created only when none exists under the shared key, so an existing
        // counter is not replaced.
        if (TimeManager.getTimeCounter(PopUpStaterPack.STATER_PACK_TIMER) == null)
        {
            TimeManager.Add(PopUpStaterPack.STATER_PACK_TIMER, 3600f, 1f);
        }
        TimeManager.AddTickListener(PopUpStaterPack.STATER_PACK_TIMER, this.Tick);
    }

    void RemoveStarterPackTimer()
    {
        if (TimeManager.getTimeCounter(PopUpStaterPack.STATER_PACK_TIMER) != null)
        {
            TimeManager.RemoveTickListener(PopUpStaterPack.STATER_PACK_TIMER, this.Tick);
        }

    }

    StringBuilder _timerStrBuilder = new StringBuilder();
    void Tick(float time)
    {
        // Whole minutes left: 3599 seconds gives 59, so the label reads in minutes and shows 00m
        // during the last minute.
        int minute = ((int)time / 60);
        txtTime.text = (TimeManager.MakeTwoDigit(minute, _timerStrBuilder).Append("m").ToString());
        if (time <= 0)
        {
            RemoveStarterPackTimer();
            // The listener is removed before the counter itself, and the day is stored so
            // CheckEnableUser fails on the next Start that day.
            TimeManager.Remove(PopUpStaterPack.STATER_PACK_TIMER);

            DataManager.UserInfo.statisticInfo.starter_back_last_close_day = DateTime.Now.Day;
            _isTimeComplete = true;

            this.gameObject.SetActive(false);
        }
    }
}
