/*
 * Looks up a float coin value for the number of moves remaining, from a table of seventeen entries
 * for 0 to 16 that the constructor fills.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "Model/createModel/FinaleCoinDB")]
public class FinaleCoinDB : ScriptableObject
{
    public Dictionary<int, float> DicRemainMoveMultiPle;

    /// <summary>
    /// Counts above 16 are capped, so 20 reads the entry for 16, which is 30; negative counts miss
    /// the table, and TryGetValue leaves 0.
    /// </summary>
    public float GetCoin(int moveCount)
    {
        int tempCount = moveCount;
        if (moveCount > 16)
            tempCount = 16;

        float retFloat = 0;
        DicRemainMoveMultiPle.TryGetValue(tempCount, out retFloat);
        return retFloat;
    }

    /// <summary>
    /// The table is filled here in code rather than read from asset data; values do not rise
    /// steadily with the count, e.g. 11 gives 33 and 12 gives 24.
    /// </summary>
    public FinaleCoinDB()
    {
        Dictionary<int, float> dicRemainMoveMultiple = new Dictionary<int, float>();
        dicRemainMoveMultiple.Add(0, 0);
        dicRemainMoveMultiple.Add(1, 7);
        dicRemainMoveMultiple.Add(2, 12);
        dicRemainMoveMultiple.Add(3, 15);
        dicRemainMoveMultiple.Add(4, 20);
        dicRemainMoveMultiple.Add(5, 25);
        dicRemainMoveMultiple.Add(6, 24);
        dicRemainMoveMultiple.Add(7, 28);
        dicRemainMoveMultiple.Add(8, 24);
        dicRemainMoveMultiple.Add(9, 27);
        dicRemainMoveMultiple.Add(10, 30);
        dicRemainMoveMultiple.Add(11, 33);
        dicRemainMoveMultiple.Add(12, 24);
        dicRemainMoveMultiple.Add(13, 26);
        dicRemainMoveMultiple.Add(14, 28);
        dicRemainMoveMultiple.Add(15, 30);
        dicRemainMoveMultiple.Add(16, 30);
        DicRemainMoveMultiPle = dicRemainMoveMultiple;
    }
}
