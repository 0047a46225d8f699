/*
 * Top goal area that activates the goal layout matching the number of goal blocks and hides the
 * others. While a level runs, it forwards goal-update signals to that layout. LevelStart must come
 * before any signal, and LevelFinish removes the listener that LevelStart added.
 */
using UnityEngine;
using UnityEngine.Events;

public class UIIngameTopGoal : MonoBehaviour
{
    [SerializeField] public UIIngameTopGoalItem[] viewGoalItems;
    private IngameDataStorage _ingameDataStroage;
    private UIIngameTopGoalItem _activeGoalItem;

    public void LevelStart()
    {
        _ingameDataStroage = Singleton<IngameDataStorage>.Instance;

        SetActiveGoalItem();

        SignalManager<GoalCollectingData>.AddListener(SignalTypes.UPDATE_GOAL_BLOCK_DISPLAY, UpdateDisplay);
    }

    private void SetActiveGoalItem()
    {
        // One goal block selects viewGoalItems[0], three select [2]; the count must be between 1
        // and the array length.
        int index = _ingameDataStroage.goalBlocks.Keys.Count - 1;
        _activeGoalItem = viewGoalItems[index];
        _activeGoalItem.gameObject.SetActive(true);
        _activeGoalItem.LevelStart();

        for (int i = 0; i < viewGoalItems.Length; i++)
        {
            if(i != index)
                viewGoalItems[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Passes each goal-collection signal to the active layout only.
    /// </summary>
    public void UpdateDisplay(GoalCollectingData data)
    {
        _activeGoalItem.UpdateDisplay(data);
    }

    public void LevelFinish()
    {
        _activeGoalItem.LevelFinish();
        SignalManager<GoalCollectingData>.RemoveListener(SignalTypes.UPDATE_GOAL_BLOCK_DISPLAY, UpdateDisplay);
    }
}
