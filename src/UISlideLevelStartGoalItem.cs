/*
 * Goal row for the level-start slide. For each goal it shows the block's sprite at native size and
 * its amount, filling slots in the goals dictionary's enumeration order. Slots beyond the goal
 * count are left as they were.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

public class UISlideLevelStartGoalItem : MonoBehaviour
{
    [SerializeField]
    private List<Image> IconGoalList = new List<Image>();
    [SerializeField]
    private Text[] txtGoalAmouts;

    [SerializeField] private SpriteAtlas blockAtlas;
    public void SetData(Dictionary<string, int> collectedGoals)
    {
        int index = 0;
        foreach (var goal in collectedGoals)
        {
            IconGoalList[index].sprite = blockAtlas.GetSprite(goal.Key);
            IconGoalList[index].SetNativeSize();
            txtGoalAmouts[index].text = goal.Value.ToString();

            index++;
        }
    }
}
