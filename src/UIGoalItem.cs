/*
 * Shows the collection goals of the current level: a block icon, a remaining count and an optional
 * check mark for each goal. LevelStart fills the slots in key order and maps each block code to
 * its count text and check icon. UpdateDisplay then re-reads the counts from the shared in-game
 * data store through those maps. LevelStart must run first for the same set of goals, or the
 * lookups fail.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

public class UIGoalItem : MonoBehaviour
{
    [SerializeField] private Image[] blockIcons;
    [SerializeField] private Image[] successCheckIcon;
    [SerializeField] private Text[] txtGoalAmouts;
    [SerializeField] private SpriteAtlas blockAtlas;
    
    /// <summary>
    /// Block code to check icon. Slots whose check icon is null are left out, so those goals never
    /// show a check.
    /// </summary>
    private Dictionary<string, Image> _dicGoalSuccessIcon = new Dictionary<string, Image>();
    /// <summary>
    /// Block code to the count text filled in LevelStart.
    /// </summary>
    private Dictionary<string, Text> _dicGoalAmoundText = new Dictionary<string, Text>();

    public void LevelStart()
    {
        Dictionary<string, int> collectGoals = Singleton<IngameDataStorage>.Instance.collectGoals;
        var blockCodeKeys = collectGoals.Keys;
        int index = 0;
        // Slots are filled in the dictionary's enumeration order; more goals than slots would run
        // past the arrays.
        foreach (var blockCode in blockCodeKeys)
        {
            blockIcons[index].sprite = blockAtlas.GetSprite(blockCode);
            txtGoalAmouts[index].text = collectGoals[blockCode].ToString();
            txtGoalAmouts[index].gameObject.SetActive(true);

            _dicGoalAmoundText[blockCode] = txtGoalAmouts[index];
            if (successCheckIcon[index] != null)
            {
                successCheckIcon[index].gameObject.SetActive(false);
                _dicGoalSuccessIcon[blockCode] = successCheckIcon[index];
            }
            index++;
        }
    }

    //각 블록마다 카운팅 되는 아이들 업데이트 
    public void UpdateDisplay()
    {   
        Dictionary<string, int> collectGoals = Singleton<IngameDataStorage>.Instance.collectGoals;
        var blockCodeKeys = collectGoals.Keys;
        
        foreach (var blockCode in blockCodeKeys)
        {
            // The count is written before the check, so a goal that reaches 0 shows "0" when it
            // has no check icon.
            _dicGoalAmoundText[blockCode].text = collectGoals[blockCode].ToString();
            // A goal at or below 0 swaps its count text for the check icon, once only; a slot
            // without a check icon keeps its count.
            if (collectGoals[blockCode] <= 0 && _dicGoalSuccessIcon.ContainsKey(blockCode))
            {
                var successIconGameobject = _dicGoalSuccessIcon[blockCode].gameObject;
                if (!successIconGameobject.activeSelf)
                {
                    successIconGameobject.SetActive(true);
                    _dicGoalAmoundText[blockCode].gameObject.SetActive(false);
                }
            }
        }
    }

    public void LevelFinish()
    {
    }
    
}
