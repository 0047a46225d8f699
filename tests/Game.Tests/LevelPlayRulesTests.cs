using System.Linq;
using UnityEngine;
using Xunit;

// Issue 5: the rules play rests on, through the game's own classes.
public class LevelPlayRulesTests
{
    // b6 is put at the shape's cells and at the swap's first cell, on a board of b1..b5 with no match
    // of its own; the swap moves that b6 into the shape. What MatchingController makes of the shape
    // shows in what is left on the board.
    [Theory]
    [InlineData("0,0 1,0", 2, 1, 2, 0, "")]                    // 3 in a line: cleared, nothing made
    [InlineData("0,0 1,0 3,0", 2, 1, 2, 0, "R COL")]           // 4 in a row: a rocket that clears a column
    [InlineData("4,0 4,1 4,3", 3, 2, 4, 2, "R ROW")]           // 4 in a column: a rocket that clears a row
    [InlineData("0,0 1,0 3,0 4,0", 2, 1, 2, 0, "u0")]          // 5 in a line: a UFO
    [InlineData("0,1 2,1 1,2 1,3", 1, 0, 1, 1, "T")]           // T: a TNT
    [InlineData("2,1 3,1 1,2 1,3", 0, 1, 1, 1, "T")]           // L: a TNT
    [InlineData("3,0 4,0 3,1", 5, 1, 4, 1, "B")]               // 2x2: a boomerang
    public void TheShapeASwapLinesUpDecidesWhatIsMade(string shape, int c1, int r1, int c2, int r2, string made)
    {
        char[][] board = LevelPlayTests.Board.Select(row => row.ToCharArray()).ToArray();
        foreach (string cell in (shape + $" {c1},{r1}").Split(' '))
        {
            int[] at = cell.Split(',').Select(int.Parse).ToArray();
            board[8 - at[1]][at[0]] = '6';
        }
        using var run = GameRun.AtLevel(1);
        DataManager.LevelData.UpdateLevelData(LevelPlayTests.Crafted(board.Select(r => new string(r)).ToArray(), "b1_20/b2_20/b3_20/b4_20/b5_20"));
        run.ToLevel();

        string screen = LevelPlayTests.Swap(run, (c1, r1, c2, r2, "b6"));

        var map = Singleton<MapDataManager>.Instance;
        var specials = map.GetAllSpecialBlockTiles().Select(slot => slot.getBlock()).Where(block => block.Matching_Code == "b6")
            .Select(block => block is BlockRocket rocket ? "R " + rocket.GetDirection() : block.code);
        Assert.Equal(made == "" ? new string[0] : new[] { made }, specials);
        Assert.DoesNotContain(map.GetAllSlots(), slot => slot.code == "b6");
        Assert.Contains("moves 19,", screen);
        Assert.Contains("input open", screen);
    }

    // A 2x2 takes the cells of its colour next to the square, not the chain that goes on from them.
    [Fact]
    public void ASquareTakesItsNeighboursButNotTheChainBeyondThem()
    {
        char[][] board = LevelPlayTests.Board.Select(row => row.ToCharArray()).ToArray();
        foreach (var (c, r) in new[] { (3, 0), (4, 0), (3, 1), (5, 1), (2, 1), (2, 2), (1, 2), (1, 3) })
            board[8 - r][c] = '6';
        using var run = GameRun.AtLevel(1);
        DataManager.LevelData.UpdateLevelData(LevelPlayTests.Crafted(board.Select(r => new string(r)).ToArray(), "b1_20/b2_20/b3_20/b4_20/b5_20"));
        run.ToLevel();

        LevelPlayTests.Swap(run, (5, 1, 4, 1, "b6"));

        // The square and (2,1) go; (2,2), (1,2) and (1,3) stay.
        Assert.Equal(3, Singleton<MapDataManager>.Instance.GetAllSlots().Count(slot => slot.code == "b6"));
    }

    // A level starts with its data's moves and goals; moves count down to zero and no further. Only a
    // goal code counts its goal down, to zero and no further; the level is won once every goal is at zero.
    [Fact]
    public void MovesAndGoalsCountDownToZeroAndTheLastGoalMarksTheWin()
    {
        Engine.Reset();
        var storage = new GameObject("IngameDataStorage").AddComponent<IngameDataStorage>();
        storage.goalBlocks["b1"] = 2;
        storage.goalBlocks[GameDefine.BLOCK_WOOD_DEFAULT_CODE] = 1;
        Singleton<HomeStoryGlobalDataStorage>.Instance.loadLevelData = new LevelData { move = 2, game_mode = GameDefine.TILE_MODE };
        IngameDataStorage.IS_ALREADY_SUCCESS = true;
        storage.LevelStart();
        Assert.False(IngameDataStorage.IS_ALREADY_SUCCESS);

        Assert.Equal(2, storage.moveCount.Value);
        for (int i = 0; i < 3; i++)
            storage.DecreaseMoveCount();
        Assert.Equal(0, storage.moveCount.Value);

        storage.CollectGoal("b3");
        Assert.False(storage.collectGoals.ContainsKey("b3"));
        for (int i = 0; i < 3; i++)
            storage.CollectGoal("b1");
        Assert.Equal(0, storage.collectGoals["b1"]);
        Assert.False(IngameDataStorage.IS_ALREADY_SUCCESS);
        storage.CollectGoal(GameDefine.BLOCK_WOOD_DEFAULT_CODE);
        Assert.True(IngameDataStorage.IS_ALREADY_SUCCESS);
        Assert.Equal(2, storage.goalBlocks["b1"]);
    }

    // After each turn LevelResultChecker decides: all goals done wins even on the last move; a goal
    // left with no move fails; a goal left with moves plays on.
    [Theory]
    [InlineData(0, 0, "popup PopUpLevelSuccess")]
    [InlineData(1, 0, "popup PopUpLevelFailSlide")]
    [InlineData(1, 1, "input open")]
    public void GoalsLeftAndMovesLeftDecideWinFailOrPlayOn(int goalLeft, int moves, string shown)
    {
        using var run = GameRun.AtLevel(1);
        run.ToLevel();
        var storage = Singleton<IngameDataStorage>.Instance;
        foreach (string code in storage.goalBlocks.Keys)
            storage.collectGoals[code] = 0;
        storage.collectGoals[storage.goalBlocks.Keys.First()] = goalLeft;
        storage.moveCount.Value = moves;

        Singleton<GameManager>.Instance.getController<LevelResultChecker>().execute(default(ObserverData));
        string screen = run.Do("wait 1");
        Assert.Contains(shown, screen);
        Assert.Equal(shown.StartsWith("popup") ? 1 : 0, screen.Split("\npopup ").Length - 1);
    }
}
