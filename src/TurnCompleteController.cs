/*
 * Ends a turn: it refreshes the remaining flamingo count for bring-down mode, raises the static
 * turn flag, starts the hint timer and dispatches TURN_COMPLETE_EVENT.
 */
using UnityEngine;

public class TurnCompleteController : EventDispatcher, IController, IFlowController
{
    public static string TURN_COMPLETE_EVENT = "TuncComplete";
 
    public static bool IS_TURN_COMPLETE = false;
    private LOGIC_SEQUENCE _logicSequence = LOGIC_SEQUENCE.TURNCOMPLETE;

    /// <summary>
    /// Must be assigned in the inspector, because execute calls it on every turn.
    /// </summary>
    [SerializeField]
    private HintController hintController;
    private int _bringDownMaxCount = 0;

    public LOGIC_SEQUENCE logicSequence => _logicSequence;
    
    public void execute(ObserverData data)
    {
        CheckBringDownObjectCount();
        IS_TURN_COMPLETE = true;
        hintController.StartTimer();
        DispatchEvent(TURN_COMPLETE_EVENT);
    }
    
    public void Init()
    {
    }

    public void LevelStart()
    {
        // Read before the count check, which uses it as the cap.
        _bringDownMaxCount = IngameDataStorage.Instance.bringDownMaxCount;
        IS_TURN_COMPLETE = true;
        CheckBringDownObjectCount();
    }

    public void LevelFinish()
    {
        IS_TURN_COMPLETE = false;
    }

    private void CheckBringDownObjectCount()
    {
        if (IngameDataStorage.Instance.IsBringDownMode)
        {
            int totalFlamingoCount = IngameDataStorage.Instance.collectGoals[GameDefine.BLOCK_FLAMINGO];
            var allBlocklist = MapDataManager.Instance.GetAllSlots();
            var bringDownObjectCnt = 0;
            for (int i = 0; i < allBlocklist.Count; i++)
            {
                if (allBlocklist[i].getBlock() is BlockFlamingo)
                {
                    ++bringDownObjectCnt;
                }
            }
            // Example: with a cap of 3, a goal of 5 and 2 flamingos on the board, Min gives 3 and
            // 3 - 2 leaves 1; Max keeps the result from going below 0.
            var flamingoCap = Mathf.Min(_bringDownMaxCount, totalFlamingoCount);
            LEFT_FLAMINGO_COUNT = Mathf.Max(0, flamingoCap - bringDownObjectCnt);
        }
    }
    /// <summary>
    /// Static, so every instance and every reader share one value, which is updated only in
    /// bring-down mode.
    /// </summary>
    public static int LEFT_FLAMINGO_COUNT = 0;
}
