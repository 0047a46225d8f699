/*
 * Turns one LevelData record into the singleton stores the game reads. Parse keeps the record on
 * HomeStoryGlobalDataStorage, then fills four things in order: MapDataManager's default drop
 * blocks, MapDataManager's drop rates, IngameDataStorage's goal blocks and IngameDataStorage's
 * bring-down max count. Each step clears its target collection first, so a second Parse replaces
 * the previous level's data rather than merging with it. Percentages and goal counts go through
 * int.Parse, which throws on non-numeric text.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelDataParser : MonoBehaviour
{
    private LevelData _levelData;

    public void Parse(LevelData levelData)
    {
        _levelData = levelData;
        Singleton<HomeStoryGlobalDataStorage>.Instance.loadLevelData = levelData;
        Debug.Log(_levelData);
        ParseDefaultDropBlocks();
        ParseDropRate();
        ParseGoalDatas();
        ParseBringDownMaxCount();
    }

    private void ParseDefaultDropBlocks()
    {
        var dicDefaultDropBlocks = Singleton<MapDataManager>.Instance.dicDefaultDropBlocks;
        dicDefaultDropBlocks.Clear();

        // drop_block_data is split by '_' into rows, and each row is split by '/' into codes. For
        // example, "a/b__c" gives row 0 = [a, b], skips empty row 1, and gives row 2 = [c]. Codes
        // equal to BLOCK_RANDOM are left out, and a row made only of them gets no dictionary key.
        var rows = _levelData.drop_block_data.Split('_');
        for (int i = 0; i < rows.Length; i++)
            if (rows[i].Length > 0)
            {
                var datas = rows[i].Split('/');
                for (int j = 0; j < datas.Length; j++)
                    if (!datas[j].Equals(GameDefine.BLOCK_RANDOM))
                    {
                        if (!dicDefaultDropBlocks.ContainsKey(i))
                            dicDefaultDropBlocks[i] = new List<string>();
                        dicDefaultDropBlocks[i].Add(datas[j]);
                    }
            }
    }

    private void ParseDropRate()
    {
        var dicDropRate = Singleton<MapDataManager>.Instance.dicDropRate;
        dicDropRate.Clear();

        // drop_rate is split by '|' per row, then by '/' per entry, then by '_' into code and
        // percent. For example, "b1_30/b2_70|" gives row 0 = [(b1,30),(b2,70)], row 1 = an empty
        // list, and a total of 100. Unlike dicDefaultDropBlocks, every row index gets a list, even
        // an empty one.
        var rows = _levelData.drop_rate.Split('|');
        var allDropBlocks = Singleton<MapDataManager>.Instance.allDropBlocks;
        var allDropBlockCodeAndCount = Singleton<MapDataManager>.Instance.allDropBlockCodeAndCount;
        var percentSum = 0;
        allDropBlocks.Clear();
        allDropBlockCodeAndCount.Clear();
        for (int i = 0; i < rows.Length; i++)
        {
            dicDropRate[i] = new List<BlockCodeAndCount>();

            if (rows[i].Length > 0)
            {
                var spans = rows[i].Split('/');
                for (int j = 0; j < spans.Length; j++)
                {
                    //드랍테이블이 없는 경우는 무시한다.
                    if (spans.Length == 0)
                        continue;

                    var unit = spans[j].Split('_');
                    // Entries with no percent part, such as "b1" or "b1_", are skipped and add
                    // nothing to the total.
                    if (unit.Length < 2 || string.IsNullOrEmpty(unit[1]))
                        continue;

                    var blockCodeAndPercent = new BlockCodeAndCount();
                    blockCodeAndPercent.code = unit[0];
                    blockCodeAndPercent.percentage = int.Parse(unit[1]);

                    dicDropRate[i].Add(blockCodeAndPercent);

                    // allDropBlocks keeps each code only once, but percentSum adds every entry. A
                    // code listed in two rows therefore counts twice toward
                    // dropGeneralBlockTotalPercent.
                    CollectionUtil.AddUnique(allDropBlocks, blockCodeAndPercent.code);
                    CollectionUtil.AddUnique(allDropBlockCodeAndCount, blockCodeAndPercent);
                    percentSum += blockCodeAndPercent.percentage;
                }
            }
        }

        Singleton<MapDataManager>.Instance.dropGeneralBlockTotalPercent = percentSum;
    }

    private void ParseBringDownMaxCount()
    {
        Singleton<IngameDataStorage>.Instance.bringDownMaxCount = _levelData.bringdown_max_count;
    }

    private void ParseGoalDatas()
    {
        var goalBlocks = Singleton<IngameDataStorage>.Instance.goalBlocks;
        goalBlocks.Clear();

        // goal_data holds '/'-separated code_count pairs. Parsing stops at the first empty
        // segment, so in "a_1//b_2" only a_1 is read.
        var goalDatas = _levelData.goal_data.Split('/');
        for (int i = 0; i < goalDatas.Length; i++)
        {
            if (goalDatas[i].Length == 0)
                break;

            var pair = goalDatas[i].Split('_');
            if (pair.Length > 1)
            {
                var code = pair[0];
                var data = pair[1];

                // Variant goal codes collapse to one key per family. Pudding and rope become the
                // default code plus "1", toaster becomes the default plus "b", wood becomes the
                // bare default, and sofa keeps its first four characters plus "g". The checks run
                // in this order, so the first matching family wins.
                if (CheckPudding(code))
                    code = GameDefine.BLOCK_PUDDING_DEFAULT_CODE + "1";
                else if (CheckToaster(code))
                    code = GameDefine.BLOCK_TOASTER_DEFAULT_CODE + "b";
                else if (CheckWood(code))
                    code = GameDefine.BLOCK_WOOD_DEFAULT_CODE;
                else if (CheckRope(code))
                    code = GameDefine.BLOCK_ROPE_DEFAULT_CODE + "1";
                else if (CheckSofa(code))
                    code = code.Substring(0, 4) + "g";

                // Assigning by key means a later pair with the same normalised code overwrites the
                // earlier count instead of adding to it.
                goalBlocks[code] = int.Parse(data);
            }
        }
    }

    bool CheckToaster(string code)
    {
        if (code.Length > 2 && code.Substring(0, 3).Equals(GameDefine.BLOCK_TOASTER_DEFAULT_CODE))
            return true;
        return false;
    }


    bool CheckSofa(string code)
    {
        // Requires four or more characters because the caller then takes Substring(0, 4).
        if (code.Length > 3 && code.Substring(0, 3).Equals("tsf"))
            return true;
        return false;
    }

    bool CheckPudding(string code)
    {
        if (code.Length > 2 && code.Substring(0, 3).Equals(GameDefine.BLOCK_PUDDING_DEFAULT_CODE))
            return true;
        return false;
    }

    bool CheckJack(string code)
    {
        if (code.Equals("oj"))
            return true;
        return false;
    }


    bool CheckWood(string code)
    {
        // Requires at least three characters but compares only the first two. A two-character code
        // is therefore never rewritten here and is kept unchanged.
        if (code.Length > 2 && code.Substring(0, 2).Equals(GameDefine.BLOCK_WOOD_DEFAULT_CODE))
            return true;
        return false;
    }

    bool CheckRope(string code)
    {
        if (code.Length > 2 && code.Substring(0, 3).Equals(GameDefine.BLOCK_ROPE_DEFAULT_CODE))
            return true;
        return false;
    }
}
