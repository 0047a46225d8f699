/*
 * Checks how LevelDataParser reads a LevelData's delimited strings into MapDataManager's drop
 * queues and drop rates and into IngameDataStorage's goals. Each test resets the engine, adds the
 * parser to a fresh GameObject, parses, then reads the singletons.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LevelDataParserTests
{
    [Fact]
    public void ParseFillsDropQueuesRatesAndGoals()
    {
        Engine.Reset();
        var parser = new GameObject("LevelDataParser").AddComponent<LevelDataParser>();
        parser.Parse(new LevelData
        {
            drop_block_data = "b1/" + GameDefine.BLOCK_RANDOM + "/b2__b3",
            drop_rate = "b1_60/b2_40|b3_100|b4",
            goal_data = "b1_10/" + GameDefine.BLOCK_PUDDING_DEFAULT_CODE + "3_4//b2_1",
            bringdown_max_count = 3,
        });

        var map = Singleton<MapDataManager>.Instance;
        // '_' splits columns and '/' the codes within one: column 0 keeps b1 and b2 but not the
        // random code, and the empty column 1 gets no entry.
        Assert.Equal(new[] { "b1", "b2" }, map.dicDefaultDropBlocks[0]);
        Assert.False(map.dicDefaultDropBlocks.ContainsKey(1));
        Assert.Equal(new[] { "b3" }, map.dicDefaultDropBlocks[2]);

        // '|' splits columns: 60+40+100 gives the 200 total, and "b4" with no percentage leaves
        // column 2 empty and b4 out of allDropBlocks.
        Assert.Equal(new[] { 60, 40 }, map.dicDropRate[0].Select(r => r.percentage));
        Assert.Equal("b3", map.dicDropRate[1].Single().code);
        Assert.Empty(map.dicDropRate[2]);
        Assert.Equal(200, map.dropGeneralBlockTotalPercent);
        Assert.Equal(new[] { "b1", "b2", "b3" }, map.allDropBlocks);

        var storage = Singleton<IngameDataStorage>.Instance;
        // The b2 goal after the empty entry is not kept, and the pudding goal is stored with
        // suffix 1, not the 3 given.
        Assert.Equal(2, storage.goalBlocks.Count);
        Assert.Equal(10, storage.goalBlocks["b1"]);
        Assert.Equal(4, storage.goalBlocks[GameDefine.BLOCK_PUDDING_DEFAULT_CODE + "1"]);
        Assert.Equal(3, storage.bringDownMaxCount);
    }

    [Fact]
    public void ASecondLevelKeepsNoDropRateOrGoalOfTheFirst()
    {
        Engine.Reset();
        var parser = new GameObject("LevelDataParser").AddComponent<LevelDataParser>();
        var storage = Singleton<IngameDataStorage>.Instance;
        parser.Parse(new LevelData { drop_block_data = "", drop_rate = "b1_100", goal_data = "b1_10" });
        storage.LevelStart();
        parser.Parse(new LevelData { drop_block_data = "", drop_rate = "b2_100", goal_data = "b2_1" });
        storage.LevelStart();

        // Had the first level's b1 goal of 10 carried over, collecting one b2 would not mark the
        // level won.
        Assert.Equal(new[] { "b2" }, Singleton<MapDataManager>.Instance.allDropBlockCodeAndCount.Select(b => b.code));
        storage.CollectGoal("b2");
        Assert.True(IngameDataStorage.IS_ALREADY_SUCCESS);
    }
}
