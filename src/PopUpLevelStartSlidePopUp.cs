/*
 * Level-start popup that shows the level goals, slides in from above the screen and closes itself
 * after a delay unless a boost is bought. The boost can be paid for with 5 jewels or with a reward
 * ad. Either way, a random start item goes into slot 0 of the in-game start items. _useBoost links
 * the paths: it stops the auto-close timer and taps outside the popup from closing it while a
 * boost is in progress.
 */
using System;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class PopUpLevelStartSlidePopUp : PopUpForIngame
{
    [SerializeField] private UIGoalItem[] _uiGoals;
    [SerializeField] private GameObject  _freeBoostRoot;
    [SerializeField] private Image       otherClickCheckButton;

    /// <summary>
    /// Set once a boost is chosen. It blocks the delayed close and outside-click close. It is reset
    /// on enable and when an ad reward fails.
    /// </summary>
    private bool _useBoost;

    private IObservable<long> _mouseDownObserver;
    private IDisposable _mouseDownObserverDispose;
    
    private void Awake()
    {
        Refresh();
        gameObject.SetActive(true);

        // Picks the goal layout by goal count: 2 goals use _uiGoals[1]. The list needs at least
        // one goal and no more goals than layouts.
        var curLevelGoalCount = Singleton<IngameDataStorage>.Instance.collectGoals.Count;
        var curLevelGoalUI = _uiGoals[curLevelGoalCount - 1];
        curLevelGoalUI.gameObject.SetActive(true);
        curLevelGoalUI.LevelStart();

        // The outside-click image is kept active but made fully transparent, so it stays in place
        // without being seen.
        otherClickCheckButton.gameObject.SetActive(true);
        var color = otherClickCheckButton.color;
        color.a = 0f;
        otherClickCheckButton.color = color;
    }

    private void OnEnable()
    {
        _useBoost = false;
        CheckShowEnableBoost();
    }

    public override void PlayPopupInAnimation()
    {
        _rect = this.gameObject.GetComponent<RectTransform>().rect;

        // Starts centred horizontally and half its own height above the top edge. With a
        // 1920-pixel screen and a 400-pixel popup, y starts at 2120, then moves to 0 over 0.5
        // seconds.
        gameObject.transform.localPosition = new Vector3(0, Screen.height + _rect.height / 2, 1);
        transform.DOLocalMove(new Vector3(0f, 0f, 1f), 0.5f).OnComplete(() =>
        {
            // The 4-second countdown starts only after the slide ends. _useBoost is checked when
            // the timer fires, so a boost chosen during the wait prevents the close.
            Observable.Timer(TimeSpan.FromSeconds(4))
                      .Where(_ => !_useBoost)
                      .Subscribe(_ => Close());
        });
    }

    private void Refresh()
    {
        for (int i = 0; i < _uiGoals.Length; i++)
        {
            _uiGoals[i].gameObject.SetActive(false);
        }
    }

    private void CheckShowEnableBoost()
    {
        // The free boost section appears only once the player's current level is 23 or higher.
        bool isShow = DataManager.UserInfo.myInfo.current_game_level >= 23;
        _freeBoostRoot.SetActive(isShow);
    }
    

    public void ClickOnOtherArea()
    {
        if (_useBoost) //부스터를 누른 경우 강제 닫히지 않음
        {
            return;
        }

        Close();
    }

    public void BoostByJewel()
    {
        if (!Singleton<PaymentManager>.Instance.CheckJewel(5))
        {
            return;
        }

        // The flag is set before closing so that the pending timer cannot also close the popup.
        _useBoost = true;
        Singleton<PaymentManager>.Instance.SpendJewel(5);
        Singleton<IngameDataStorage>.Instance.UseStartItems[0] = GetRandomBoostIID();

        Close();
    }

    public void BoostByAD()
    {
        // Set before the ad starts, so the popup stays open while the ad plays. RewardADResult
        // clears it if the reward fails.
        _useBoost = true;
        if (Singleton<GoogleMobileAdsManager>.Instance.IsReadyRewardAD())
        {
            Singleton<GoogleMobileAdsManager>.Instance.RewardADRequest(RewardADResult);
            return;
        }

        // When no reward ad is ready, the boost is granted straight away without an ad.
        RewardADResult(true);
    }

    private void RewardADResult(bool result)
    {
        if (!result)
        {
            myLog.LogError("광고 보상 획득 실패.");
            _useBoost = false;
            return;
        }

        Singleton<IngameDataStorage>.Instance.UseStartItems[0] = GetRandomBoostIID();

        Close();
    }

    private int GetRandomBoostIID()
    {
        // Integer Range excludes the upper bound, so this returns 5, 6 or 7.
        return (UnityEngine.Random.Range(5, 8));
    }
}
