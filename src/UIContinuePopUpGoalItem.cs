/*
 * Goal row for the continue popup. For each goal it shows the block icon and either a cleared or
 * an uncleared mark. The three icon lists are matched by position, in the order the goals
 * dictionary enumerates.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

public class UIContinuePopUpGoalItem : MonoBehaviour
{
    [SerializeField]
    private List<Image> IconGoalList = new List<Image>();
    [SerializeField]
    private List<Image> IconClearList = new List<Image>();
    [SerializeField]
    private List<Image> IconUnClearList = new List<Image>();

    [SerializeField] private SpriteAtlas blockAtlas;

    /// <summary>
    /// Hides both kinds of mark, leaving only the goal icons; SetData then turns one mark on for
    /// each goal.
    /// </summary>
    public void Show()
    {
        foreach (var icon in IconClearList)
        {
            icon.enabled = false;
        }
        foreach (var icon in IconUnClearList)
        {
            icon.enabled = false;
        }
    }

    public void SetData(Dictionary<string, int> collectedGoals)
    {
        int index = 0;
        foreach (var goal in collectedGoals)
        {
            IconGoalList[index].sprite = blockAtlas.GetSprite(goal.Key); 
            IconGoalList[index].SetNativeSize();
            // Any amount still left above zero counts as uncleared. Zero or less shows the cleared
            // mark.
            if (goal.Value > 0)
            {
                IconClearList[index].enabled = false;
                IconUnClearList[index].enabled = true;
            }
            else
            {
                IconClearList[index].enabled = true;
                IconUnClearList[index].enabled = false;
            }
                     
            index++;
        }
    }
}
