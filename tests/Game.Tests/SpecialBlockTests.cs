using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameRun;

// Issue 6, special blocks and their mixes, played on the shipped levels 7 (shapes that make
// specials), 8 (specials set off) and 9 (pairs that mix).
public class SpecialBlockTests
{
    internal static IEnumerable<(int, int)> Cells(Func<int, int, bool> keep) =>
        from c in Enumerable.Range(0, 9) from r in Enumerable.Range(0, 9) where keep(c, r) select (c, r);

    // Watches the board from now on, frame by frame: which cells were hit (emptied, or their block
    // set off, as a digging TNT stays), which block classes each cell held, and how far the board
    // was shaken from where it rests.
    internal class BoardWatch : MonoBehaviour
    {
        public readonly HashSet<(int, int)> Hit = new HashSet<(int, int)>();
        public readonly HashSet<(int, int, Type)> Held = new HashSet<(int, int, Type)>();
        public float Shake;
        Vector3 rest;

        public static BoardWatch Start()
        {
            var watch = Singleton<BlockBoard>.Instance.gameObject.AddComponent<BoardWatch>();
            watch.rest = watch.transform.localPosition;
            return watch;
        }

        void LateUpdate()
        {
            foreach (TileSlot slot in Singleton<MapDataManager>.Instance.GetAllSlots())
            {
                Block block = slot.getBlock();
                if (block == null || block.currentState != BLOCK_STATE.IDLE) Hit.Add((slot.col, slot.row));
                if (block != null) Held.Add((slot.col, slot.row, block.GetType()));
            }
            Shake = Math.Max(Shake, (transform.localPosition - rest).magnitude);
        }

        public void AllHit(IEnumerable<(int, int)> cells)
        {
            var missed = cells.Where(c => !Hit.Contains(c)).ToList();
            Assert.True(missed.Count == 0, "never hit: " + string.Join(" ", missed));
        }
    }

    // Job 1 (level 7): a swap that lines up a shape leaves its special on the key cell, in the
    // colour of the match (each shape's special: LevelPlayRulesTests); a shape made by falling
    // blocks is placed before the board settles.
    [Fact]
    public void ShapedMatchMakesItsSpecialOnTheKeyCell()
    {
        using var run = InLevel(7);
        run.Do("tap 2 5", "tap 2 6", "wait 5"); // a T of b4

        Assert.Equal("b4", Assert.IsType<BlockTNT>(At(2, 6)).Matching_Code);
    }

    // Blocks of one shape landing in the same frame find it once: a second make would throw.
    [Fact]
    public void EachShapeIsMadeOnceInACascadeAndAfterAShuffle()
    {
        var thrown = new List<string>();
        Application.LogCallback onLog = (text, stack, type) => { if (type == LogType.Exception) thrown.Add(text); };
        using (var run = InLevel(1))
        {
            Application.logMessageReceived += onLog;
            run.Do("tap 0 4", "tap 0 5", "wait 3");
        }
        using (var run = HintTests.PlayLevel14())
        {
            Application.logMessageReceived += onLog;
            run.Do("wait 3");
        }
        Assert.Empty(thrown);
    }

    [Fact]
    public void ShapeMadeByFallingBlocksIsPlacedAtOnce()
    {
        using var run = InLevel(7);
        // Column 6 rows 4..6 match; the b4 from (6,7) falls to (6,4) and lines up row 4, cols 4..7.
        string screen = run.Do("tap 7 6", "tap 6 6", "wait 0.5");

        Assert.Contains("input locked", screen);
        var rocket = Assert.IsType<BlockRocket>(At(4, 4));
        Assert.Equal(BLOCK_ROCKET_DIRECTION.COL, rocket.GetDirection());
        Assert.Equal("b4", rocket.Matching_Code);
    }

    // A special that a merge hands on just after the last ones were placed is placed as well, once
    // the merge's locked cells open.
    [Fact]
    public void ASpecialReadyJustAfterOneWasPlacedIsPlacedToo()
    {
        using var run = InLevel(7);
        SpecialBlock Ready(int col, int row)
        {
            var tnt = (SpecialBlock)Singleton<BlockFactory>.Instance.GetBlock(GameDefine.TNT);
            tnt.SetMatchingCode("b6");
            tnt.gameObject.SetActive(false);
            (tnt.col, tnt.row) = (col, row);
            DropController.Instance.AddPlaceReadySpecialBlock(tnt);
            Singleton<GameManager>.Instance.executeLogic(LOGIC_SEQUENCE.DROP, default(ObserverData), false);
            return tnt;
        }
        Ready(0, 0);
        run.Do("wait 0.3");
        var second = Ready(8, 8);
        Slot(8, 8).LockByTime(0.5f);
        run.Do("wait 2");

        Assert.Same(second, At(8, 8));
    }

    // Job 2 (level 8): set off by a swap, a rocket sweeps its whole column and shakes the board.
    [Fact]
    public void RocketSwappedIntoAMatchClearsItsColumnAndShakesTheBoard()
    {
        using var run = InLevel(8);
        var watch = BoardWatch.Start();
        run.Do("tap 6 6", "tap 7 6", "wait 1");

        watch.AllHit(Cells((c, r) => c == 7));
        Assert.True(watch.Shake > 0f);
    }

    // A matched TNT blasts the 8 cells around it, stays on the board digging, and blasts again once
    // the board settles; its blast sets off the rocket above it, whose row sweep stops at the cushion.
    [Fact]
    public void TntBlastsStaysAndBlastsAgainAndItsHitSetsOffARocketThatStopsAtTheCushion()
    {
        using var run = InLevel(8);
        var tnt = Assert.IsType<BlockTNT>(At(4, 1));
        var watch = BoardWatch.Start();
        run.Do("tap 5 0", "tap 5 1", "wait 1");

        watch.AllHit(Cells((c, r) => Math.Abs(c - 4) <= 1 && r <= 2 && (c, r) != (4, 1)));
        Assert.True(watch.Shake > 0f);
        Assert.NotNull(tnt.getConnectedSlot());
        Assert.Equal(BLOCK_STATE.SUPER, tnt.currentState);

        run.Do("wait 5");
        Assert.True(tnt.IsReturnedPool);
        watch.AllHit(Cells((c, r) => r == 2 && c >= 1));
        Assert.DoesNotContain((0, 2), watch.Hit);
    }

    // In tile mode a boomerang goes for the ice first.
    [Fact]
    public void BoomerangMatchedFliesToTheIce()
    {
        using var run = InLevel(8);
        Assert.NotNull(Slot(8, 8).GetConnectedTileCover());
        run.Do("tap 0 5", "tap 0 6", "wait 2");

        Assert.Null(Slot(8, 8).GetConnectedTileCover());
    }

    // Swapped with a colour block, a UFO hits every block of that colour.
    [Fact]
    public void UfoSwappedWithAColourHitsEveryBlockOfThatColour()
    {
        using var run = InLevel(8);
        var blue = Cells((c, r) => At(c, r).code == "b3").ToList();
        blue.Remove((4, 6));
        blue.Add((4, 5));
        var watch = BoardWatch.Start();
        run.Do("tap 4 5", "tap 4 6", "wait 3");

        watch.AllHit(blue);
    }

    // Job 3 (level 9): two specials swapped together make a mix on the second cell tapped, which
    // runs its own effect.
    [Theory]
    [InlineData("RxR", 1, 7, 0, 7)]
    [InlineData("TxT", 4, 7, 3, 7)]
    [InlineData("BxB", 7, 7, 6, 7)]
    [InlineData("RxT", 1, 5, 0, 5)]
    [InlineData("RxB", 4, 5, 3, 5)]
    [InlineData("TxB", 7, 5, 6, 5)]
    public void TwoSpecialsSwappedMix(string mix, int c1, int r1, int c2, int r2)
    {
        using var run = InLevel(9);
        var ice = Cells((c, r) => Slot(c, r).GetConnectedTileCover() != null).ToList();
        var watch = BoardWatch.Start();
        run.Do($"tap {c1} {r1}", $"tap {c2} {r2}", "wait 3");

        // The mix piece stands on the second cell tapped; the cells its effect reaches are hit.
        Func<int, int, bool> not = (c, r) => (c, r) != (c2, r2);
        switch (mix)
        {
            case "RxR": // a row and a column
                watch.AllHit(Cells((c, r) => not(c, r) && (c == 0 || r == 7)));
                Assert.Contains((0, 7, typeof(BlockRocketX2)), watch.Held);
                break;
            case "TxT": // 5x5
                watch.AllHit(Cells((c, r) => not(c, r) && Math.Abs(c - 3) <= 2 && r >= 5));
                Assert.Contains((3, 7, typeof(BlockTNTX2)), watch.Held);
                break;
            case "BxB": // three boomerangs, one to each ice
                Assert.Equal(3, ice.Count);
                Assert.All(ice, i => Assert.Null(Slot(i.Item1, i.Item2).GetConnectedTileCover()));
                Assert.Contains((6, 7, typeof(BlockBoomerangX2)), watch.Held);
                break;
            case "RxT": // three rows and three columns
                watch.AllHit(Cells((c, r) => not(c, r) && (c <= 1 || Math.Abs(r - 5) <= 1)));
                Assert.Contains((0, 5, typeof(BlockTNT_Rocket)), watch.Held);
                break;
            case "RxB": // the column rocket's column, and three boomerangs
                watch.AllHit(Cells((c, r) => not(c, r) && c == 3));
                Assert.All(ice, i => Assert.Null(Slot(i.Item1, i.Item2).GetConnectedTileCover()));
                Assert.Contains((3, 5, typeof(BlockRocketBoomerang)), watch.Held);
                break;
            case "TxB": // a TNT blast, and three boomerangs
                watch.AllHit(Cells((c, r) => Math.Abs(c - 6) <= 1 && Math.Abs(r - 5) <= 1 && (c, r) != (6, 5)));
                Assert.All(ice, i => Assert.Null(Slot(i.Item1, i.Item2).GetConnectedTileCover()));
                Assert.Contains((6, 5, typeof(BlockTNTBoomerang)), watch.Held);
                break;
        }
    }

    // A double TNT's digging effect goes back to the pool with its second blast; the piece, taken
    // from the pool again and set off, digs as the first time.
    [Fact]
    public void DoubleTntReturnsItsDiggingEffectAndDigsAgainWhenReused()
    {
        using var run = InLevel(9);
        run.Do("tap 4 7", "tap 3 7", "wait 1.5");
        var first = Assert.IsType<BlockTNTX2>(At(3, 7));
        Transform digging = first.transform.Find("FX_Block_TActionB");
        run.Do("wait 5");
        Assert.True(first.IsReturnedPool);
        Assert.False(digging.gameObject.activeSelf);

        var factory = Singleton<BlockFactory>.Instance;
        Block again;
        while (!ReferenceEquals(again = factory.GetBlock(GameDefine.TNTX2), first)) factory.ReturnBlock(again);
        Slot(4, 4).ChangeBlock(first);
        first.Run();
        run.Do("wait 0.5");
        Assert.NotNull(first.getConnectedSlot());
    }

    // In splash mode a rocket + TNT mix on an unpainted cell paints past the first painted cell
    // of each arm of its sweep: the left arm of its row after the right, the upper arm of its
    // column after the lower.
    [Fact]
    public void RocketTntMixInSplashModePaintsEachArmOfItsSweep()
    {
        using var run = AtLevel(14);
        LevelData level = DataManager.LevelData.GetLevelData(14);
        level.game_mode = GameDefine.SPLASH_MODE;
        level.goal_data = "tsp_70";
        level.tile = "7_4_tsp/1_4_tsp/4_1_tsp/4_7_tsp";
        level.block_data = string.Join("/", from col in Enumerable.Range(0, 9) from row in Enumerable.Range(0, 9)
            select (col, row) == (4, 4) ? "R0b1" : (col, row) == (4, 5) ? "Tb2" : HintTests.Pattern(col, row));
        run.ToLevel();
        run.Do("tap 4 5", "tap 4 4", "wait 3");

        Assert.True(Slot(8, 4).IsSplashTile && Slot(4, 0).IsSplashTile);
        Assert.True(Slot(0, 4).IsSplashTile, "left arm");
        Assert.True(Slot(4, 8).IsSplashTile, "upper arm");
    }

    // A target taken off the board while the UFO's line flies to it is passed over.
    [Theory]
    [InlineData(0, 3, 1, 3, 2, 8)] // UFO + rocket of b4; the b4 at (2,8) is its first target
    [InlineData(6, 3, 7, 3, 4, 8)] // UFO + TNT of b1; the b1 at (4,8)
    public void UfoMixPassesOverATargetTakenWhileItsLineFlies(int c1, int r1, int c2, int r2, int tc, int tr)
    {
        var thrown = new List<string>();
        Application.LogCallback onLog = (text, stack, type) => { if (type == LogType.Exception) thrown.Add(text); };
        using var run = InLevel(9);
        Application.logMessageReceived += onLog;
        run.Do($"tap {c1} {r1}", $"tap {c2} {r2}", "wait 0.8");
        Block target = At(tc, tr);
        target.OnMatching();
        Assert.True(target.IsReturnedPool);
        run.Do("wait 3");
        Application.logMessageReceived -= onLog;

        Assert.Empty(thrown);
    }

    // A UFO swapped with a special turns every block of the special's colour into that special and
    // sets them off; two UFOs hit every cell (a UFO takes no damage, so those stay).
    [Theory]
    [InlineData("UxR", 0, 3, 1, 3, typeof(BlockUFO_Rocket), "b4", typeof(BlockRocket))]
    [InlineData("UxB", 3, 3, 4, 3, typeof(BlockUFO_Boomerang), "b5", typeof(BlockBoomerang))]
    [InlineData("UxT", 6, 3, 7, 3, typeof(BlockUFO_TNT), "b1", typeof(BlockTNT))]
    [InlineData("UxU", 1, 1, 0, 1, typeof(BlockUFOX2), null, null)]
    public void UfoSwappedWithASpecialMixes(string mix, int c1, int r1, int c2, int r2, Type piece, string colour, Type turnedInto)
    {
        using var run = InLevel(9);
        var targets = colour == null ? null : Cells((c, r) => At(c, r).code == colour).ToList();
        var notUfos = Cells((c, r) => !(At(c, r) is BlockUFO)).ToList();
        var watch = BoardWatch.Start();
        run.Do($"tap {c1} {r1}", $"tap {c2} {r2}", mix == "UxU" ? "wait 6" : "wait 3");

        Assert.Contains((c2, r2, piece), watch.Held);
        if (targets != null)
            Assert.All(targets, t => Assert.Contains((t.Item1, t.Item2, turnedInto), watch.Held));
        else
            watch.AllHit(notUfos);
    }

    // Both cells of a UFO mix take the hit of the match: the ice under the moved special's cell breaks.
    [Fact]
    public void UfoMovedOntoASpecialBreaksTheIceUnderTheSpecialsNewCell()
    {
        using var run = AtLevel(9);
        DataManager.LevelData.GetLevelData(9).tile_cover_data += "/0_3_ti1";
        run.ToLevel();
        Assert.NotNull(Slot(0, 3).GetConnectedTileCover());
        run.Do("tap 0 3", "tap 1 3");

        Assert.Null(Slot(0, 3).GetConnectedTileCover());
    }
}
