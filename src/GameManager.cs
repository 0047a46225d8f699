/*
 * Drives one level of the in-game scene: on Awake it gathers controller components from the
 * Inspector list into a type-keyed map, a flow-keyed map and an update list, then initialises
 * every registered controller. Start reads the level data from global storage, parses it and
 * starts the level. Starting the level sets off a chain of one-shot callbacks: the start pop-up
 * closes, the board appear effect completes, slots unlock and a drop runs, the first turn
 * completes, start items finish, and input returns to DEFAULT. Other code reaches controllers
 * through getController and executeLogic, and levelFinish shuts the controllers down before
 * switching to the lobby scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using NorlaNex;
using UniRx;
using System;
using NorlaNex.Popup;
using DG.Tweening;


public class GameManager : Singleton<GameManager>
{
    #region 뻔데기없는 변수 선언

    [SerializeField] private LevelDataParser levelDataParser; //테마에 대한 데이터
    [SerializeField] private List<GameObject> refControllers = new List<GameObject>(); //컨트롤러 타입 - 컨트롤러 오브젝트
    /// <summary>
    /// Keyed by each controller's concrete runtime type, so getController&lt;T&gt; finds an entry
    /// only when T is exactly that type, never a base class or interface it implements.
    /// </summary>
    private Dictionary<Type, IController> allControllersByType = new Dictionary<Type, IController>(); //모든 컨트롤러
    private List<IUpdateController> updateControllers = new List<IUpdateController>(); //업데이트가 필요한 컨트롤러
    /// <summary>
    /// One controller per LOGIC_SEQUENCE; a second component reporting the same logicSequence makes
    /// setFlowControllers throw on Add.
    /// </summary>
    private Dictionary<LOGIC_SEQUENCE, IFlowController> flowControllers = new Dictionary<LOGIC_SEQUENCE, IFlowController>(); //플로우별로 등록된 컨트롤러
    public int item1Cnt;
    public int item2Cnt;
    public int item3Cnt;
    public int item4Cnt;
    public int item5Cnt;



    public int quest_cnt_1;
    public int quest_cnt_2;
    public int quest_cnt_3;
    [SerializeField] public PopUpOptionIngame popUpOption;

    #endregion

    [SerializeField] UIIngameMain uiMain;

    public bool IsLevelFinish = false;


    #region Initialize

    void Awake()
    {
        ME = this;

        // The type map must be filled before initAllControllers runs, because Init is called only
        // on what setAllControllers registered.
        setAllControllers(); //모든 컨트롤러 셋팅
        setFlowControllers(); //플로우 컨트롤러 셋팅
        setUpdateControllers(); //업데이트 컨트롤러 셋팅
        subscripeObservable(); //필요한 객체 Subscribe
        initAllControllers(); //모든 컨트롤러 Init;

        // A fixed timestep of 0.0167 s is about 1/60, in step with the 60 fps target.
        Application.targetFrameRate = 60;
        Time.fixedDeltaTime = 0.0167f;
    }

    public GameManager ME;

    void Start()
    {
        AudioController.StopMusic(1f);
        Parse();
    }

    #endregion


    void Parse()
    {
        Singleton<UILoadingBlocker>.Instance.CloseLoadingBlocker();

        Debug.LogError("여기가 레벨 시작 하는 곳입니다 ");
        Debug.LogError("아래와 같이 LevelData만 넘겨 받을 수 있으면 됩니다 ");

        var levelData = Singleton<HomeStoryGlobalDataStorage>.Instance.loadLevelData;
        // realtimeSinceStartup keeps counting even while Time.timeScale is zero, so the stamp does
        // not depend on pauses.
        levelData.startTimeStamp = Time.realtimeSinceStartup;

        levelDataParser.Parse(levelData);


        // Statistics and analytics events are sent only for levels not entered from the test
        // lobby.
        if (CustomSceneManager.IS_FROM_TEST_LOBBY == false)
        {
            DataManager.StatisticInfo.LevelStart();


            int gid = levelData.gid;

            // The funnel index is 5 + gid + (gid - 1) = 2 * gid + 4, padded to two digits; gid 1
            // gives "06.Level Started1" and gid 3 gives "10.Level Started3".
            AppEventManager.AppEvent_INITIAL_LAUNCH_FUNNEL(string.Format("{0:D2}.Level Started{1}", 5 + gid + (gid - 1), gid));
            AppEventManager.AppEvent_LEVEL_STARTED(levelData.gid, levelData.game_mode);
        }


        Singleton<IngameDataStorage>.Instance.loadedLevelData = levelData;
        levelStart();
    }

    public void OnClickLevelRestart()
    {
    }

    #region RefactorCore

    /// <summary>
    /// 컨트롤러 초기화
    /// </summary>
    private void setAllControllers()
    {
        // Each referenced object contributes at most the first IController it finds; objects
        // without one are skipped, and two objects whose controllers share a concrete type make
        // Add throw.
        foreach (var controller in refControllers)
        {
            var target = controller.GetComponent<IController>();

            if (target != null)
            {
                allControllersByType.Add(target.GetType(), target);
            }
        }
    }


    private void setUpdateControllers()
    {
        // One object can sit in several of these collections when its components implement more
        // than one controller interface.
        foreach (var controller in refControllers)
        {
            var target = controller.GetComponent<IUpdateController>();

            if (target != null)
            {
                updateControllers.Add(target);
            }
        }
    }


    private void setFlowControllers()
    {
        foreach (var controller in refControllers)
        {
            var target = controller.GetComponent<IFlowController>();

            if (target != null)
            {
                flowControllers.Add(target.logicSequence, target);
            }
        }
    }


    #endregion


    private void subscripeObservable()
    {
    }


    private void initAllControllers()
    {
        // Init order follows the dictionary's enumeration, which is not a documented guarantee, so
        // no Init here can count on another controller's Init having run first.
        foreach (IController controller in allControllersByType.Values)
        {
            controller.Init();
        }
    }


    private void Update()
    {
        // Fans Unity's single Update out to every IUpdateController in list order, which follows
        // refControllers.
        foreach (IUpdateController controller in updateControllers)
        {
            controller.OnUpdate();
        }
    }


    public void levelStart()
    {
        // Cleared first so anything polling IsLevelFinish sees a running level during the start
        // calls.
        IsLevelFinish = false;

        Singleton<IngameDataStorage>.Instance.LevelStart();
        Singleton<BlockFactory>.Instance.LevelStart();

        // Every registered controller gets LevelStart after the shared storage and block factory,
        // and before the main UI.
        foreach (var kv in allControllersByType)
        {
            kv.Value.LevelStart();
        }

        uiMain.LevelStart();
        ShowLevelStartSlidePopUp();
    }

    private void SendLevelEnterAppEventForNewUser()
    {
    }

    private void ShowLevelStartSlidePopUp()
    {
        // Only the close callback is wired here; the rest of the start sequence resumes in
        // OnCloseLevelStart.
        PopupManager.Instance.ShowPopup(PopupLibrary.Instance.LevelStartSlidePopUp)
                               .GetComponent<PopUpLevelStartSlidePopUp>()
                               .OnPopupClosedAction = OnCloseLevelStart;

        AudioController.PlayMusic(DefineValues.BGM_PopUp_Level_Start);
    }

    void OnCloseLevelStart()
    {
        AudioController.PlayMusic(DefineValues.BGM_Ingame);
        AllTileAndBlockAppearEffect();
    }


    void AllTileAndBlockAppearEffect()
    {
        var mapAppearEffect = Singleton<BlockBoard>.Instance.GetComponent<MapAppearAndDisAppearEffect>();

        // Declared as null before it is assigned so the lambda can refer to itself and remove
        // itself on the first COMPLETE, which makes the listener fire only once.
        EventDispatcher.ListenerDelegate callBack = null;
        callBack = (type) =>
        {
            mapAppearEffect.RemoveEventListener(EventDispatcher.COMPLETE, callBack);
            getController<BlockPlaceController>().PlaceBringdownWaterEffect();
            CheckEmptySlotAndDrop();
        };

        // Attached before LevelStart so that a COMPLETE dispatched from inside that call still
        // reaches it.
        mapAppearEffect.AddEventListener(EventDispatcher.COMPLETE, callBack);
        mapAppearEffect.LevelStart();
    }


    private void ShowUI()
    {
        uiMain.ShowAni();
    }



    /// <summary>
    /// 슬롯이 비어있으면 드랍을 시작한다.
    /// 최상단이 비어있을 경우 드랍 대기열에 넣는다
    /// </summary>
    private void CheckEmptySlotAndDrop()
    {
        List<TileSlot> allTiles = Singleton<MapDataManager>.Instance.GetAllSlots();
        foreach (var slot in allTiles)
        {
            // Sleeping slots are left as they are; every other slot is unlocked before the drop
            // starts.
            if (slot.IsSleep == true) continue;

            slot.UnLock();
        }


        //최초 블락 스폰 이후
        //1) 드랍 진행
        //2) 게임시작 아이템
        //3) 튜토리얼
        getController<TurnCompleteController>().AddEventListener(TurnCompleteController.TURN_COMPLETE_EVENT, RunStartItems);
        // The turn-complete listener is added before the drop runs, so the turn completion that
        // follows the drop triggers RunStartItems.
        getController<DropController>().execute(default(ObserverData));
    }


    private void RunStartItems(string eType)
    {
        // Removed on entry, so start items run only after the first turn completion of the level.
        getController<TurnCompleteController>().RemoveEventListener(TurnCompleteController.TURN_COMPLETE_EVENT, RunStartItems);
        var itemCtrl = getController<StartItemController>();

        EventDispatcher.ListenerDelegate handler = null;
        // Same self-removing one-shot pattern as the board appear callback, leading to the
        // tutorial check once start items finish.
        handler = (t) =>
        {
            itemCtrl.RemoveEventListener(StartItemController.START_ITEM_COMPLETE, handler);
            CheckTutorial(); //튜토리얼
        };
        itemCtrl.AddEventListener(StartItemController.START_ITEM_COMPLETE, handler);
        itemCtrl.Run();
    }


    private void CheckTutorial()
    {
        // Ends the start chain by putting input back into its DEFAULT state.
        getController<InputController>().ChangeState(INPUT_STATE.DEFAULT);
    }

    public void BtnPause()
    {
        PopupManager.Instance.ShowPopup(PopupLibrary.Instance.IngameOptionPopUp);
    }


    #region 레벨 클리어

    public void levelFinish()
    {
        // Reverses levelStart: controllers first, then the block factory and UI, and IsLevelFinish
        // is set only after all of them have run, just before the lobby scene is loaded.
        foreach (var kv in allControllersByType)
        {
            kv.Value.LevelFinish();
        }

        Singleton<BlockFactory>.Instance.LevelFinish();
        uiMain.LevelFinish();

        IsLevelFinish = true;

        SceneController.SwitchScene(EnumSceneNames._2_Lobby);
    }


    #endregion


    public void executeLogic(LOGIC_SEQUENCE seq, ObserverData flowData, bool needDelay = true)
    {
        // With needDelay the call runs on a 20 ms UniRx timer, and AddTo(this) ties the
        // subscription to this GameObject so a pending call is disposed if the manager is
        // destroyed first; without needDelay the flow controller runs synchronously.
        if (needDelay)
        {
            Observable.Timer(TimeSpan.FromMilliseconds(20f)).Subscribe((__) =>
            {
                ExecuteController(seq, flowData);
            }).AddTo(this);
        }
        else
        {
            ExecuteController(seq, flowData);
        }
    }


    private void ExecuteController(LOGIC_SEQUENCE seq, ObserverData flowData)
    {
        // The indexer throws KeyNotFoundException when no flow controller registered this
        // sequence.
        flowControllers[seq].execute(flowData);
    }


    public T getController<T>() where T : class
    {
        // Throws KeyNotFoundException for an unregistered type; the as cast always succeeds for a
        // found entry, because the key is the stored object's own type.
        return allControllersByType[typeof(T)] as T;
    }
}
