using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameRun;

// The rules the special blocks rest on, through the game's own classes in a level scene.
public class SpecialRuleTests
{
    // BlockFactory and BlockRocket: R + direction ('0' column, '1' row, 'r' either) + colour ("r":
    // one of the level's drop colours).
    [Fact]
    public void RocketDirectionAndColourComeFromItsCode()
    {
        using var run = InLevel(8);
        Assert.Equal(BLOCK_ROCKET_DIRECTION.COL, Assert.IsType<BlockRocket>(At(6, 6)).GetDirection());
        Assert.Equal(BLOCK_ROCKET_DIRECTION.ROW, Assert.IsType<BlockRocket>(At(4, 2)).GetDirection());

        var factory = Singleton<BlockFactory>.Instance;
        var r0 = (BlockRocket)factory.GetBlock("R0b3");
        var r1 = (BlockRocket)factory.GetBlock("R1b5");
        Assert.Equal((BLOCK_ROCKET_DIRECTION.COL, "b3"), (r0.GetDirection(), r0.Matching_Code));
        Assert.Equal((BLOCK_ROCKET_DIRECTION.ROW, "b5"), (r1.GetDirection(), r1.Matching_Code));
        var seen = new HashSet<BLOCK_ROCKET_DIRECTION>();
        for (int i = 0; i < 20; i++)
        {
            var rr = (BlockRocket)factory.GetBlock("Rrr");
            seen.Add(rr.GetDirection());
            Assert.Contains(rr.Matching_Code, new[] { "b1", "b2", "b3", "b4", "b5" });
            factory.ReturnBlock(rr);
        }
        Assert.Equal(2, seen.Count);
        factory.ReturnBlock(r0);
        factory.ReturnBlock(r1);
    }

    // BlockBoomerang in tile mode: a 1-HP ice first; then a block of a goal colour; with no goals
    // left, an obstacle before plain blocks.
    [Fact]
    public void BoomerangPicksIceThenGoalBlocksThenObstacles()
    {
        using var run = InLevel(8);
        TileSlot Launch()
        {
            var boomerang = (BlockBoomerang)Singleton<BlockFactory>.Instance.GetBlock("Bb4");
            boomerang.Run(4, 4);
            TileSlot target = Singleton<MapDataManager>.Instance.GetAllSlots().Single(s => s.getBlock() != null && s.getBlock().WasBooTargeted);
            return target;
        }

        TileSlot first = Launch();
        Assert.Equal((8, 8), (first.col, first.row));
        run.Do("wait 3");
        Assert.Null(Slot(8, 8).GetConnectedTileCover());

        TileSlot second = Launch();
        Assert.Contains(second.code, new[] { "b2", "b3" });
        run.Do("wait 3");

        Singleton<IngameDataStorage>.Instance.goalBlocks.Clear();
        TileSlot third = Launch();
        Assert.Equal(GameDefine.BLOCK_CUSHION, third.code);
    }

    // BlockUFO: placed on a cell a flamingo holds, a UFO sets off at once; the ready effect it had
    // made goes back to the pool and stays there.
    [Fact]
    public void UfoPlacedOnAFlamingoLeavesItsReadyEffectInThePool()
    {
        using var run = InLevel(12);
        Assert.IsType<BlockFlamingo>(At(4, 3));
        var ufo = (BlockUFO)Singleton<BlockFactory>.Instance.GetBlock(GameDefine.UFO);
        ufo.SetMatchingCode("b1");
        ufo.gameObject.SetActive(false);
        ufo.col = 4;
        ufo.row = 3;
        ufo.PlayPlaceReadyEffect();
        Transform ready = Slot(4, 3).transform.Find("FX_Block_W");
        ufo.PlaceOnBoard();
        run.Do("wait 3");

        Assert.False(ready.gameObject.activeSelf);
    }

    // MixBlockSpawner: whichever of the two was moved, the mix of a UFO and a special takes the
    // special's colour; a UFO with a plain block takes that block's colour.
    [Fact]
    public void UfoTakesTheColourOfWhatItIsSwappedWith()
    {
        using var run = InLevel(9);
        void Mix(int c1, int r1, int c2, int r2)
        {
            var data = new ObserverData();
            data.addParams(At(c1, r1));
            data.addParams(At(c2, r2));
            Singleton<GameManager>.Instance.executeLogic(LOGIC_SEQUENCE.MIX_BLOCK_MAKE, data, false);
        }

        Mix(3, 3, 4, 3); // UFO moved onto a boomerang of b5
        Mix(7, 3, 6, 3); // TNT of b1 moved onto a UFO
        var ufo = (BlockUFO)At(3, 1);
        Mix(3, 1, 4, 1); // UFO moved onto a b2

        Assert.Equal("b5", Assert.IsType<BlockUFO_Boomerang>(At(3, 3)).Matching_Code);
        Assert.Equal("b1", Assert.IsType<BlockUFO_TNT>(At(7, 3)).Matching_Code);
        Assert.Equal("b2", ufo.Matching_Code);
    }
}
