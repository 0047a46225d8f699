using System.Linq;
using UnityEngine;
using Xunit;
using static GameRun;

// The rules the obstacle and tile jobs rest on, through the game's own classes in a level scene.
public class ObstacleRuleTests
{
    static T Place<T>(int col, int row, string code) where T : Block
    {
        Slot(col, row).ChangeBlock(Singleton<BlockFactory>.Instance.GetBlock(code));
        return (T)At(col, row);
    }

    // BlockFactory and TileFactory: HP is the code's last digit (bare wood 1, bare gray brick 5);
    // the red brick shows the look of its HP from its storage, and a new one after each hit.
    [Fact]
    public void HpComesFromTheCode()
    {
        using var run = InLevel(10);
        var factory = Singleton<BlockFactory>.Instance;
        var hp = new (string code, int hp)[] { ("ow", 1), ("ow3", 3), ("obg", 5), ("obg2", 2), ("obr4", 4), ("opu6", 6), ("oro2", 2), ("oac1", 1) };
        foreach (var (code, expected) in hp)
        {
            Block block = factory.GetBlock(code);
            Assert.Equal(expected, ((IHPBlock)block).GetHP());
            factory.ReturnBlock(block);
        }
        var ice = (TileHideCover)Singleton<TileFactory>.Instance.GetTileByName("ti2");
        Assert.Equal(2, ice.hp);
        Singleton<TileFactory>.Instance.ReturnTile(ice);

        var red = Place<BlockBrickRed>(8, 0, "obr3");
        run.Do("wait 0.05");
        string Look() => string.Join(",", Enumerable.Range(0, red.transform.childCount).Select(i => red.transform.GetChild(i).name));
        Assert.Equal("BrickRed3(Clone)", Look());
        red.OnMatchingAround();
        run.Do("wait 0.1");
        Assert.Equal(2, red.GetHP());
        Assert.Equal("BrickRed2(Clone)", Look());
    }

    // BlockBrick: a brick's death breaks the bricks of its code beside it, one link each 0.1 s,
    // whatever their HP; a brick of another code stops the chain.
    [Fact]
    public void BrickDeathBreaksTheSameBricksBesideIt()
    {
        using var run = InLevel(10);
        Place<BlockBrick>(5, 0, "obg1");
        var second = Place<BlockBrick>(6, 0, "obg3");
        var red = Place<BlockBrickRed>(7, 0, "obr2");
        var last = Place<BlockBrick>(8, 0, "obg2");
        Slot(5, 0).OnMatchingAround();
        Assert.False(At(5, 0) is BlockBrick);
        Assert.Same(second, At(6, 0));
        run.Do("wait 0.15");
        Assert.True(second.IsReturnedPool);
        Assert.Same(red, At(7, 0));
        Assert.Equal(2, red.GetHP());
        Assert.Same(last, At(8, 0));
        Assert.Equal(2, last.GetHP());
    }

    // BlockObstacle: wind from one special presses an obstacle once, however many of its hits lie
    // beside it; another special presses it again. A cover takes the press in place of its block.
    [Fact]
    public void WindPressesOncePerSpecial()
    {
        using var run = InLevel(10);
        var factory = Singleton<BlockFactory>.Instance;
        var wood = Place<BlockWood>(8, 0, "ow5");
        var tnt1 = (SpecialBlock)factory.GetBlock("Tb1");
        var tnt2 = (SpecialBlock)factory.GetBlock("Tb2");
        wood.OnDamageByWindPress(tnt1);
        wood.OnDamageByWindPress(tnt1);
        Assert.Equal(4, wood.GetHP());
        wood.OnDamageByWindPress(tnt2);
        Assert.Equal(3, wood.GetHP());

        Block covered = Place<Block>(8, 1, "b1");
        covered.AddBlockCover((BlockCover)factory.GetBlock("opu3"));
        covered.OnDamageByWindPress(tnt1);
        covered.OnDamageByWindPress(tnt1);
        Assert.Equal(2, ((BlockPudding)covered.GetBlockCover()).GetHP());
        factory.ReturnBlock(tnt1);
        factory.ReturnBlock(tnt2);
    }

    // TurnCompleteController: flamingos still to make = min(bringdown_max_count, flamingo goal left)
    // minus those on the board, never below 0.
    [Fact]
    public void BringDownCountIsCappedByMaxAndGoalLeft()
    {
        using var run = InLevel(12);
        var turn = Singleton<GameManager>.Instance.getController<TurnCompleteController>();
        var goals = Singleton<IngameDataStorage>.Instance.collectGoals;
        Assert.Equal(1, TurnCompleteController.LEFT_FLAMINGO_COUNT);   // max 2, goal 3, 1 on board

        Place<BlockFlamingo>(0, 8, "fl");
        turn.LevelStart();
        Assert.Equal(0, TurnCompleteController.LEFT_FLAMINGO_COUNT);   // 2 on board
        Place<BlockFlamingo>(1, 8, "fl");
        turn.LevelStart();
        Assert.Equal(0, TurnCompleteController.LEFT_FLAMINGO_COUNT);   // 3 on board

        Place<Block>(0, 8, "b1");
        Place<Block>(1, 8, "b1");
        Place<Block>(4, 3, "b1");
        turn.LevelStart();
        Assert.Equal(2, TurnCompleteController.LEFT_FLAMINGO_COUNT);   // none on board
        goals["fl"] = 1;
        turn.LevelStart();
        Assert.Equal(1, TurnCompleteController.LEFT_FLAMINGO_COUNT);   // 1 left to collect
    }

    // TileSlot.AddSplashTile: paints an open cell once, counting one splash goal; sleeping (pipe)
    // and missing cells, painted cells and cells holding a non-matching block are left alone.
    [Fact]
    public void PaintGoesOnOpenMatchableCellsOnce()
    {
        using var run = InLevel(13);
        int Left() => Singleton<IngameDataStorage>.Instance.collectGoals["tsp"];
        Slot(4, 1).AddSplashTile();   // pipe
        Slot(0, 0).AddSplashTile();   // no cell
        Slot(5, 3).AddSplashTile();   // painted
        Place<BlockToaster>(6, 0, "oto");
        Slot(6, 0).AddSplashTile();
        Assert.Equal(13, Left());
        Assert.False(Slot(4, 1).IsSplashTile || Slot(6, 0).IsSplashTile);

        Slot(5, 0).AddSplashTile();
        Slot(5, 0).AddSplashTile();
        Assert.True(Slot(5, 0).IsSplashTile);
        Assert.Equal(12, Left());
    }

    // TileHideCover and TileHideGoal: each hit takes one ice HP, only while the cell's block is
    // matchable and uncovered; the sofa under the ice is collected when its last ice breaks.
    [Fact]
    public void SofaIsCollectedWhenAllItsIceIsBroken()
    {
        using var run = InLevel(13);
        TileHideGoal sofa = Slot(2, 1).GetTileModeGoalTile();
        Assert.All(new[] { (2, 0), (3, 0), (3, 1) }, c => Assert.Same(sofa, Slot(c.Item1, c.Item2).GetTileModeGoalTile()));

        Slot(2, 0).AttackTileModeIce();
        Slot(3, 0).AttackTileModeIce();
        Slot(2, 1).AttackTileModeIce();
        Slot(2, 1).AttackTileModeIce();
        Slot(3, 1).AttackTileModeIce();
        Assert.Equal(1, ((TileHideCover)Slot(3, 1).GetConnectedTileCover()).hp);
        Assert.Equal(1, Singleton<IngameDataStorage>.Instance.collectGoals["tsf1g"]);

        Block block = At(3, 1);
        block.AddBlockCover((BlockCover)Singleton<BlockFactory>.Instance.GetBlock("oro1"));
        Slot(3, 1).AttackTileModeIce();
        Assert.NotNull(Slot(3, 1).GetConnectedTileCover());
        Singleton<BlockFactory>.Instance.ReturnBlock(block.GetBlockCover());
        block.DisconnectBlockCover();

        Slot(3, 1).AttackTileModeIce();
        Assert.Equal(0, Singleton<IngameDataStorage>.Instance.collectGoals["tsf1g"]);
        Assert.Null(Slot(2, 1).GetTileModeGoalTile());
    }
}
