/*
 * Decides after each turn whether the level continues, fails or is cleared, by checking the
 * remaining collect goals and the move count in IngameDataStorage. A cleared level runs the finale
 * and reports analytics and the play end to the server. When the finale's completion event arrives
 * it shows the success popup, and closing that popup plays the board disappear effect, which ends
 * the level through GameManager. A failed level reports the failure and shows a continue popup.
 * From there it either grants extra moves and returns to the TURNCOMPLETE sequence, or plays the
 * same disappear effect.
 */
using System;
using NorlaNex.Popup;
using UnityEngine;
using UnityEngine.UI;

public class LevelResultChecker : MonoBehaviour, IController, IFlowController
{
    [SerializeField] private FinaleController finaleController;
    [SerializeField] private Text txtMove;
    /// <summary>
    /// Fixed at LEVEL_RESULT_CHECK and never reassigned; logicSequence returns it.
    /// </summary>
    private LOGIC_SEQUENCE _logicSequence = LOGIC_SEQUENCE.LEVEL_RESULT_CHECK;
    /// <summary>
    /// Static, so every instance shares it and it outlives a scene; Start resets it to false, and
    /// LevelSuccess or LevelFinish set it to true.
    /// </summary>
    public static bool level_finish;
    /// <summary>
    /// Set when the rewarded-ad move offer is shown, so OnCloseContinuePopUp offers it at most once
    /// per instance, whether or not the ad was watched.
    /// </summary>
    private bool _isBoughtFreeMove;
    

    public LOGIC_SEQUENCE logicSequence
    {
        get { return _logicSequence;}
    }

    private void Start()
    {
        level_finish = false;
    }

    /// <summary>
    /// Skips the goal check and goes straight to the failure path, including its continue popup.
    /// </summary>
    public void ForceGameOverOnCantShuffle()
    {
        LevelFail();
    }

    public void execute(ObserverData data)
    {
        var goalSet = Singleton<IngameDataStorage>.Instance.goalBlocks;
        var goalDic = Singleton<IngameDataStorage>.Instance.collectGoals;
        int move = Singleton<IngameDataStorage>.Instance.moveCount.Value;

        // A goal counts as done once its collectGoals entry is 0 or below, and the loop stops at
        // the first goal still above 0. With no goals at all, the level counts as cleared.
        bool isAllcleared = true;
        foreach (var goal in goalSet)
        {
            var blockName = goal.Key;
            var goalAmount = goal.Value;
            var leftToCollect = goalDic[blockName];

            if (leftToCollect > 0)
            {
                isAllcleared = false;
                break;
            }
        }

        // Goals open with moves left continues the turn flow, and goals open with no moves fails.
        // All goals cleared runs the finale whatever the move count, so collecting the last goal
        // on the last move still clears.
        if (!isAllcleared && (move > 0))
        {
            NextLogic();
        }
        else if (!isAllcleared && move <= 0)
        {
            LevelFail();
        }
        else if (isAllcleared)
        {
            Finale();
        }
    }

    private void Finale()
    {
        // The listener is added before StartFinale so that a completion event raised while the
        // finale runs still reaches OnFinaleComplete, which removes it again.
        finaleController.AddEventListener(FinaleController.ON_COMPLETE_FINALE,OnFinaleComplete);
        int score = finaleController.StartFinale();
        var level_gid = Singleton<HomeStoryGlobalDataStorage>.Instance.loadLevelData.gid;
        // The funnel step number is 2*gid+5, padded to two digits: gid 1 gives "07.Level Cleared1"
        // and gid 3 gives "11.Level Cleared3".
        AppEventManager.AppEvent_INITIAL_LAUNCH_FUNNEL(String.Format("{0:D2}.Level Cleared{1}", 6 + level_gid + (level_gid - 1), level_gid));

        var loadedLevelData = Singleton<IngameDataStorage>.Instance.loadedLevelData;
        int play_time_sec = Mathf.RoundToInt(Time.realtimeSinceStartup - loadedLevelData.startTimeStamp);
        // Rounds the elapsed seconds up to a multiple of ten by integer division: 41 becomes 50,
        // 40 stays 40, and 0 stays 0.
        play_time_sec = ((play_time_sec + 9) / 10) * 10;
        AppEventManager.AppEvent_LEVEL_CLEARED(loadedLevelData.gid, loadedLevelData.game_mode, score, score-FinaleController.DEF_DefaultClearRewardCoin, play_time_sec);
        // The server receives the ScoreManager total, not the finale's return value, and the
        // result callback does nothing.
        NetworkMessageFunctions.Net_GamePlayEnd(loadedLevelData.gid, Singleton<ScoreManager>.Instance.totalScore.Value, true, (bool result) => { });
    }

    private void LobbySkip()
    {
        
    }

    private bool CheckSkipLevel()
    {
        return false;
    }

    private void OnFinaleComplete(string type)
    {
        // Unsubscribing first keeps a repeated completion event from showing the success popup
        // twice.
        finaleController.RemoveEventListener(FinaleController.ON_COMPLETE_FINALE, OnFinaleComplete);
        LevelSuccess();
    }
    private void LevelSuccessWithMoveZero()
    {
        

        LevelSuccess();
    }

    private void ShowLevelClearTextEffect(Action OnComplte)
    {
    }

    private void LevelSuccess()
    {
        level_finish = true;
        ShowLevelSuccessPopUp();
    }

    private void SendLevelFailAppEventForNewUser()
    {
    }

    private void ShowLevelSuccessPopUp()
    {
        // The board disappear effect, and with it the GameManager level end, is triggered when
        // this popup closes, not when it opens.
        var popUp = PopupManager.Instance
            .ShowPopup(PopupLibrary.Instance.LevelSuccessSlidePopUp).GetComponent<PopUpLevelSuccess>();

        popUp.OnPopupClosedAction = () => { PlayDisappearBoardEffect(); };

        AudioController.StopMusic(1f);
        AudioController.PlayMusic(DefineValues.BGM_PopUp_Level_Clear, 1f);
    }

    private void LevelFail()
    {
        // Levels entered from the test lobby skip statistics, analytics and the server report, but
        // still get the fail music and the continue popup.
        if (!CustomSceneManager.IS_FROM_TEST_LOBBY)
        {
            DataManager.StatisticInfo.LevelFail();
            int gid = Singleton<HomeStoryGlobalDataStorage>.Instance.loadLevelData.gid;
            AppEventManager.AppEvent_INITIAL_LAUNCH_FUNNEL("198.Level Failed"+gid);
            // The no-lives funnel event fires only when the life count is exactly 0 at this point.
            if (Singleton<LifeSystem>.Instance.CurrentLifeCount == 0)
            {
                AppEventManager.AppEvent_INITIAL_LAUNCH_FUNNEL("199. No More Lives");
            }

            var loadedLevelData = Singleton<IngameDataStorage>.Instance.loadedLevelData;
            int play_time_sec = Mathf.RoundToInt(Time.realtimeSinceStartup - loadedLevelData.startTimeStamp);
            play_time_sec = ((play_time_sec + 9) / 10) * 10;
            AppEventManager.AppEvent_LEVEL_FAILED(loadedLevelData.gid, loadedLevelData.game_mode, play_time_sec);
            NetworkMessageFunctions.Net_GamePlayEnd(loadedLevelData.gid, Singleton<ScoreManager>.Instance.totalScore.Value, false, (bool result) => { });
        }

        AudioController.StopMusic(1f);
        AudioController.PlayMusic(DefineValues.BGM_PopUp_Level_Fail, 1f);

        ShowContinuePopUp();
    }

    private void PlayDisappearBoardEffect()
    {
        var mapDisappearEffect = Singleton<BlockBoard>.Instance.GetComponent<MapAppearAndDisAppearEffect>();
        // The delegate is declared first so the lambda can refer to itself and unsubscribe, which
        // makes the listener run once.
        EventDispatcher.ListenerDelegate callBack = null;
        mapDisappearEffect.AddEventListener(EventDispatcher.COMPLETE, callBack = (type) =>
        {
            mapDisappearEffect.RemoveEventListener(EventDispatcher.COMPLETE, callBack);
            Singleton<GameManager>.Instance.levelFinish();
        });
        // Starts the effect; GameManager.levelFinish runs only after the effect dispatches
        // COMPLETE.
        mapDisappearEffect.LevelFinish();
    }

    private void ShowContinuePopUp()
    {
        var popUpSlideFail = PopupManager.Instance
            .ShowPopup(PopupLibrary.Instance.LevelFailSlidePopup).GetComponent<PopUpLevelFailSlide>();

        // A purchase (IsBuy) leads to the five-move flight in PlayAddMoveEffect; otherwise the
        // rewarded-ad offer or the board exit follows.
        popUpSlideFail.OnPopupClosedAction = () =>
        {
            if (popUpSlideFail.IsBuy)
            {
                PlayAddMoveEffect();
            }
            else
            {
                OnCloseContinuePopUp();    
            }
        };
    }

    private void OnCloseContinuePopUp()
    {
        // The ad offer requires all three conditions: not yet offered on this instance,
        // current_game_level of at least 55, and isPaymentUser equal to 0. Any other case exits
        // the board directly.
        if (!_isBoughtFreeMove && DataManager.UserInfo.myInfo.current_game_level >= 55
                               && DataManager.UserInfo.statisticInfo.isPaymentUser == 0)
        {
            _isBoughtFreeMove = true;
            var popup = PopupManager.Instance.ShowPopup(PopupLibrary.Instance.PopUpIngameMoveRewardAD)
                .GetComponent<PopUpIngameMoveRewardAD>();
            popup.OnPopupClosedAction = () =>
            {
                if (popup.isAdded)
                {
                    // Watching the ad adds 3 moves and resumes play through TURNCOMPLETE;
                    // declining it ends the level.
                    Singleton<IngameDataStorage>.Instance.moveCount.Value += 3;
                    NextLogic();
                }
                else
                {
                    PlayDisappearBoardEffect();
                }
            };
            // Returns so the board exit below is left to the ad popup's own close handler.
            return;
        }

        PlayDisappearBoardEffect();
    }

    private void PlayAddMoveEffect()
    {
        var effect = Singleton<EffectFactory>.Instance.GetEffectByName("FX_IngameItem5Move");
        // The effect is parented under the board, moved to the world origin, then flown along a
        // Bezier to the move counter text.
        GameObjectUtil.SetParentWithZeroPos(effect.transform, Singleton<BlockBoard>.Instance.transform);
        effect.transform.position = new Vector2(0, 0);
        effect
            .GetComponent<BezierMoveTween>()
            .PlayBezier(new Vector3(0, 0 ,0),
                txtMove.transform.position,
                3f,1f, () =>
                {
                    // The 5 moves are added only after the flight ends, and the effect goes back
                    // to EffectFactory before play resumes.
                    Singleton<EffectFactory>.Instance.ReturnEffect(effect.gameObject);
                    Singleton<IngameDataStorage>.Instance.moveCount.Value += 5;
                    NextLogic();
                });
    }
    private void OnCloseContinueBuyMove(string type)
    {
        
    }
    private void OnLevelFailclousePopUp(string type)
    {
        Singleton<GameManager>.Instance.levelFinish();
    }

    private void NextLogic()
    {
        // Hands control to the TURNCOMPLETE sequence with empty data, both when moves remain and
        // after extra moves are granted.
        Singleton<GameManager>.Instance.executeLogic(LOGIC_SEQUENCE.TURNCOMPLETE, default(ObserverData), true);
    }

    public void Init()
    {
        
    }

    public void LevelStart()
    {
        
    }

    public void LevelFinish()
    {
        level_finish = true;
    }
}
