/*
 * One top-bar goal layout. It shows a block icon, a remaining count and an optional check mark for
 * each goal, and keeps its own remaining counts. LevelStart seeds them from the in-game data store
 * and records each icon's world position in a static map. UpdateDisplay applies each change from a
 * signal to the local count.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

public class UIIngameTopGoalItem : MonoBehaviour
{
    [SerializeField] private Image[] blockIcons;
    [SerializeField] private Image[] successCheckIcon;
    [SerializeField] private Text[] txtGoalAmouts;
    [SerializeField] private SpriteAtlas blockAtlas;

    private Dictionary<string, Image> _dicGoalSuccessIcon = new Dictionary<string, Image>();
    private Dictionary<string, Text> _dicGoalAmountText = new Dictionary<string, Text>();
    /// <summary>
    /// Local remaining count per block code. It changes only through UpdateDisplay and is cleared
    /// in LevelFinish.
    /// </summary>
    private Dictionary<string, int> _dicGoalCodeAndLeftCount = new Dictionary<string, int>();
    //GoalId, Position
    public static Dictionary<string, Vector2> goalItemPos = new Dictionary<string, Vector2>();
    public void LevelStart()
    {
        goalItemPos.Clear();
        Dictionary<string, int> collectGoals = Singleton<IngameDataStorage>.Instance.collectGoals;
        var blockCodeKeys = collectGoals.Keys;
        int index = 0;
        foreach (var blockCode in blockCodeKeys)
        {
            blockIcons[index].sprite = blockAtlas.GetSprite(blockCode);
            txtGoalAmouts[index].text = collectGoals[blockCode].ToString();
            txtGoalAmouts[index].gameObject.SetActive(true);

            _dicGoalAmountText[blockCode] = txtGoalAmouts[index];
            _dicGoalCodeAndLeftCount[blockCode] = collectGoals[blockCode];
            // transform.position is the world position at the moment LevelStart runs; later layout
            // changes are not reflected.
            goalItemPos[blockCode] = blockIcons[index].transform.position;
            if (successCheckIcon[index] != null)
            {
                successCheckIcon[index].gameObject.SetActive(false);
                _dicGoalSuccessIcon[blockCode] = successCheckIcon[index];
            }

            index++;
        }
   
    }
    
    public void UpdateDisplay(GoalCollectingData data)
    {
        // The code must have been seen in LevelStart, or the lookup throws. Changes are added as
        // given: 5 + (-2) leaves 3.
        var leftCount = _dicGoalCodeAndLeftCount[data.code];
        leftCount += data.decreaseCount;
        _dicGoalCodeAndLeftCount[data.code] = leftCount;
        
        _dicGoalAmountText[data.code].text = leftCount.ToString();
        // Reaching 0 or less shows the check icon once and hides the count; a slot without a check
        // icon keeps its count.
        if (leftCount <= 0 && _dicGoalSuccessIcon.ContainsKey(data.code))
        {
            var successIconGameobject = _dicGoalSuccessIcon[data.code].gameObject;
            if (!successIconGameobject.activeSelf)
            {
                successIconGameobject.SetActive(true);
                _dicGoalAmountText[data.code].gameObject.SetActive(false);
            }
        }
    }

    public void LevelFinish()
    {
        // Only the counts are cleared; the text and icon maps keep their entries until LevelStart
        // overwrites them.
        _dicGoalCodeAndLeftCount.Clear();
    }
}
