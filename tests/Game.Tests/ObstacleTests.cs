using System.Linq;
using Xunit;
using static GameRun;

// Issue 7, obstacles, covers, bring-down and tile goals, played on the shipped levels 10
// (obstacles, wind pressure), 11 (covers), 12 (bring-down) and 13 (splash, ice over a sofa, pipes).
public class ObstacleTests
{
    internal static int Left(string goal) => Singleton<IngameDataStorage>.Instance.collectGoals[goal];

    [Fact]
    public void ObstaclesTakeHitsFromMatchesSpecialsAndItems()
    {
        using var run = InLevel(10);
        // A match under the toaster (5,8), here with a cascade beside it: a goal for each hit, and
        // the toaster stays.
        run.Do("tap 4 5", "tap 5 5", "wait 3");
        Assert.InRange(Left("otob"), 0, 2);
        Assert.IsType<BlockToaster>(At(5, 8));

        // The column rocket at (7,2) set off by a match: it breaks the cushion at (7,6) and stops
        // there; its hit on (7,4) presses the red brick beside it from 3 HP to 2.
        Block above1 = At(7, 7), above2 = At(7, 8);
        run.Do("tap 5 3", "tap 5 2", "wait 0.3");
        Assert.Equal(0, Left("ocu"));
        Assert.False(above1.IsReturnedPool || above2.IsReturnedPool);
        Assert.Equal(2, ((BlockBrickRed)At(6, 4)).GetHP());
        run.Do("wait 3");

        // The hammer on the 1-HP gray brick: the 2- and 3-HP bricks beside it break with it.
        run.Do("click Item1Button", "tap 1 0", "wait 3");
        Assert.DoesNotContain(Enumerable.Range(1, 3), c => At(c, 0) is BlockBrick);

        // Two hammers on the pudding over the cherry: the cherry is collected with the last one.
        run.Do("click Item1Button", "tap 0 2", "wait 2");
        Assert.Equal(1, ((BlockPudding)At(0, 2).GetBlockCover()).GetHP());
        string screen = run.Do("click Item1Button", "tap 0 2", "wait 3");
        Assert.Equal(0, Left("ch"));
        Assert.Contains("image Goal4Done", screen);
    }

    [Fact]
    public void RopeTakesDirectMatchesAndPuddingAndAcrylicTheOnesBeside()
    {
        using var run = InLevel(11);
        // Row 2: the roped b3 at (2,2) (1 HP) and (3,2) (2 HP) match with a third b3.
        string screen = run.Do("tap 4 3", "tap 4 2", "wait 3");
        Assert.Equal(1, Left("oro1"));
        Assert.Contains("Goal1Left: 1", screen);
        Assert.Null(At(2, 2).GetBlockCover());
        Assert.Equal(1, ((BlockRope)At(3, 2).GetBlockCover()).GetHP());

        // A match in column 7 beside the pudding (6,3) and the acrylic (6,5); then a hammer on each.
        run.Do("tap 8 5", "tap 7 5", "wait 3");
        Assert.Equal(1, ((BlockPudding)At(6, 3).GetBlockCover()).GetHP());
        Assert.Equal(1, ((BlockAcrylic)At(6, 5).GetBlockCover()).GetHP());
        screen = run.Do("click Item1Button", "tap 6 3", "wait 3", "click Item1Button", "tap 6 5", "wait 3");
        Assert.Equal(0, Left("opu1"));
        Assert.Equal(0, Left("oac"));
        Assert.Contains("image Goal2Done", screen);
        Assert.Contains("image Goal3Done", screen);

        screen = run.Do("tap 4 3", "tap 4 2", "wait 5");
        Assert.Equal(0, Left("oro1"));
        Assert.Contains("Level complete!", screen);
    }

    [Fact]
    public void FlamingoLandingOnWaterIsCollectedAndTheSpawnerMakesAnother()
    {
        using var run = InLevel(12);
        Assert.IsType<BlockFlamingo>(At(4, 3));
        // Column 4, rows 0..2 match: the flamingo falls onto the water row; the match asks the
        // column 4 spawner for a new one (one on the board of at most 2).
        string screen = run.Do("tap 5 2", "tap 4 2", "wait 4");
        Assert.Equal(2, Left("fl"));
        Assert.Contains("Goal1Left: 2", screen);
        var flamingos = Singleton<MapDataManager>.Instance.GetAllSlots().Where(s => s.getBlock() is BlockFlamingo).ToList();
        Assert.Single(flamingos);
        Assert.Equal(4, flamingos[0].col);
        Assert.Equal(1, TurnCompleteController.LEFT_FLAMINGO_COUNT);
    }

    [Fact]
    public void PaintSpreadsFromMatchesAndIceHitsCountTowardTheSofa()
    {
        using var run = InLevel(13);
        Assert.Equal(13, Left("tsp"));
        Assert.True(Slot(4, 1).IsSleep && Slot(4, 2).IsSleep);
        // Column 5, rows 1..3: the match holds the painted (5,3), so (5,1) and (5,2) are painted.
        run.Do("tap 6 1", "tap 5 1", "wait 4");
        Assert.True(Slot(5, 1).IsSplashTile && Slot(5, 2).IsSplashTile);
        Assert.InRange(Left("tsp"), 0, 11);
        // Column 2, rows 0..2, on the sofa: the 2-HP ice at (2,1) cracks, the 1-HP ice at (2,0) breaks.
        run.Do("tap 3 2", "tap 2 2", "wait 4");
        Assert.Equal(1, ((TileHideCover)Slot(2, 1).GetConnectedTileCover()).hp);
        Assert.Null(Slot(2, 0).GetConnectedTileCover());
        Assert.Equal(1, Left("tsf1g"));
        Assert.True(Slot(4, 1).IsSleep && Slot(4, 1).IsEmpty());
    }

    [Fact]
    public void WindFromOneSpecialPressesAnObstacleOnce()
    {
        using var run = InLevel(10);
        var wood = (BlockWood)At(1, 5);
        Assert.Equal(5, wood.GetHP());
        // The TNT at (2,5) matched: the match beside the wood takes 1 HP; the first blast hits it
        // (1) and its blasted neighbours (1,4) and (1,6) press it once between them (1).
        run.Do("tap 4 6", "tap 4 5", "wait 0.3");
        Assert.Equal(4, wood.GetHP());
        for (int i = 0; i < 20 && wood.GetHP() == 4; i++)
            run.Do("wait 0.05");
        Assert.Equal(2, wood.GetHP());
    }
}
