/*
 * Plays the level scene through GameRun's text commands (tap, click, wait) and checks the screen
 * text it returns, the active scene and the singletons' counts. Crafted turns a nine-string board
 * into level 1's LevelData, and Swap taps two cells and waits out the turn. Colours, Match and
 * FindSwap search a copy of the live board for a swap that does or does not line up a plain three;
 * the scoring, win and fail tests use it so they don't depend on the exact layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Issue 5, playing a level: one test a job, through the level scene of example/.
public class LevelPlayTests
{
    // A board with no match of its own (row 8 first, digit n = bn). Swapping (5,1) and (5,0) lines up
    // b1 at row 0, columns 3..5; the blocks that fall then line up b1 at row 6, columns 4..6.
    internal static readonly string[] Board =
    {
        "244151243",
        "324311314",
        "242134125",
        "224225123",
        "334323253",
        "553114215",
        "343245323",
        "235141253",
        "234113442",
    };

    // Level 1 with the given board ('.' an empty cell); the drop rates go to the columns in turn.
    internal static LevelData Crafted(string[] board, params string[] dropRates)
    {
        // Column by column, rows bottom up: cell (0,0) is board[8][0], so Board gives "b2" there.
        var cells = Enumerable.Range(0, 9).SelectMany(col => Enumerable.Range(0, 9)
            .Select(row => board[8 - row][col] == '.' ? "" : "b" + board[8 - row][col]));
        // Column col takes dropRates[col % count]: with "b6_100" and "b7_100", even columns drop
        // b6 and odd ones b7.
        return new LevelData
        {
            gid = 1, game_mode = GameDefine.TILE_MODE, move = 20,
            star_point_1 = 1000, star_point_2 = 2500, star_point_3 = 4000,
            block_data = string.Join("/", cells),
            drop_rate = string.Join("|", Enumerable.Range(0, 9).Select(col => dropRates[col % dropRates.Length])),
            goal_data = "b1_15/b2_15",
            general_generator = string.Join("/", Enumerable.Range(0, 9).Select(col => col + "_8")),
        };
    }

    // Taps the two cells, then lets time pass until the turn is over (input open) or a popup shows.
    internal static string Swap(GameRun run, (int c1, int r1, int c2, int r2, string colour) s)
    {
        // The taps alone do not finish the turn; the first second lets the swap and clears start.
        string screen = run.Do($"tap {s.c1} {s.r1}", $"tap {s.c2} {s.r2}", "wait 1");
        // At most ten more seconds. If neither marker appears, the last screen is still returned
        // and the caller's asserts fail.
        for (int i = 0; i < 10 && !screen.Contains("input open") && !screen.Contains("popup PopUp"); i++)
            screen = run.Do("wait 1");
        return screen;
    }

    /// <summary>
    /// Keeps the screen only from "board:" on, so two screens can be compared by the board alone.
    /// </summary>
    static string BoardPart(string screen) => screen.Substring(screen.IndexOf("board:"));

    // The general blocks on the board, as MapDataManager holds them.
    static string[,] Colours()
    {
        // Indexed [col, row]. Cells without a general block stay null, and FindSwap skips them
        // before calling Match, since null would count as equal to null.
        var g = new string[GameDefine.MAX_COL, GameDefine.MAX_ROW];
        foreach (TileSlot slot in Singleton<MapDataManager>.Instance.GetAllSlots())
            if (MapDataManager.IsGeneralBlockCode(slot.code))
                g[slot.col, slot.row] = slot.code;
        return g;
    }

    // How the block at a cell lines up with its colour: 0 not at all, 3 a plain line of 3, 4 more.
    static int Match(string[,] g, int c, int r)
    {
        bool Same(int x, int y) => x >= 0 && y >= 0 && x < GameDefine.MAX_COL && y < GameDefine.MAX_ROW && g[x, y] == g[c, r];
        // Counts the run through (c,r) along one axis: the cell itself, then each way (s = -1,
        // then +1) until a cell differs. A b1 at column 5 with b1 at 4 and 3 gives n = 3.
        int Line(int dc, int dr)
        {
            int n = 1;
            for (int s = -1; s <= 1; s += 2)
                for (int k = 1; Same(c + s * k * dc, r + s * k * dr); k++)
                    n++;
            return n;
        }
        // Tries the four 2x2 squares that contain (c,r), their lower-left corner at (c-1..c,
        // r-1..r).
        bool square = false;
        for (int x = c - 1; x <= c; x++)
            for (int y = r - 1; y <= r; y++)
                square |= Same(x, y) && Same(x + 1, y) && Same(x, y + 1) && Same(x + 1, y + 1);
        int h = Line(1, 0), v = Line(0, 1);
        // 3 only for a line of three with the cell alone across it (h+v = 4, e.g. 3+1) and no
        // square. A line of 4 (4+1), a cross such as 3+3, 3+2, or any square gives 4.
        return h < 3 && v < 3 && !square ? 0 : h + v == 4 && !square ? 3 : 4;
    }

    // Two neighbouring blocks whose swap lines up a plain 3 (of a wanted colour), or lines up nothing.
    internal static (int c1, int r1, int c2, int r2, string colour) FindSwap(bool linesUp, Func<string, bool> wanted = null)
    {
        // Colours builds a new array, so swapping cells here never touches the board.
        string[,] g = Colours();
        // Scans columns left to right and rows bottom up, and pairs each cell with its right and
        // upper neighbour, so every adjacent pair is tried once. The first hit is returned.
        for (int c = 0; c < GameDefine.MAX_COL; c++)
            for (int r = 0; r < GameDefine.MAX_ROW; r++)
                foreach (var (c2, r2) in new[] { (c + 1, r), (c, r + 1) })
                {
                    // Skips pairs off the board, cells with no general block, and same-colour
                    // pairs, whose swap would change nothing.
                    if (c2 >= GameDefine.MAX_COL || r2 >= GameDefine.MAX_ROW || g[c, r] == null || g[c2, r2] == null || g[c, r] == g[c2, r2])
                        continue;
                    (g[c, r], g[c2, r2]) = (g[c2, r2], g[c, r]);
                    // Swapped in place and swapped back at once, so later pairs see the real
                    // board.
                    int a = Match(g, c, r), b = Match(g, c2, r2);
                    string colour = a > 0 ? g[c, r] : g[c2, r2];
                    (g[c, r], g[c2, r2]) = (g[c2, r2], g[c, r]);
                    // Match gives 0, 3 or 4, so a sum of 3 means one side makes a plain three and
                    // the other side nothing.
                    if (linesUp ? a + b == 3 && (wanted == null || wanted(colour)) : a + b == 0)
                        return (c, r, c2, r2, colour);
                }
        throw new InvalidOperationException("no such swap on the board");
    }

    [Fact]
    public void StartingALevelUsesALifeShowsTheGoalsAndOpensInputOnceTheFirstDropFillsTheBoard()
    {
        using var run = GameRun.AtLevel(1);
        // Level 1 with its top two rows empty and columns that drop b6 and b7 by turns.
        string[] board = Board.Select((row, i) => i < 2 ? "........." : row).ToArray();
        DataManager.LevelData.UpdateLevelData(Crafted(board, "b6_100", "b7_100"));
        int lives = Singleton<LifeSystem>.Instance.CurrentLifeCount;

        string popup = run.Do("click LevelStartButton");
        Assert.Contains("popup LevelStartPopup", popup);
        Assert.Contains("LevelTitle: LEVEL 1", popup);
        // The start popup numbers goals from 0, the level screen from 1.
        Assert.Contains("image Goal0Icon b1\n  Goal0Count: 15\n  image Goal1Icon b2\n  Goal1Count: 15", popup);

        string level = run.Do("click PlayButton");
        Assert.Equal("Ingame_LandScape", SceneManager.GetActiveScene().name);
        // Pressing Play spends a life before the level starts.
        Assert.Equal(lives - 1, Singleton<LifeSystem>.Instance.CurrentLifeCount);
        Assert.Contains("popup PopUpLevelStartSlidePopUp", level);
        Assert.Contains("image Goal1Icon b1\n  Goal1Left: 15\n  image Goal2Icon b2\n  Goal2Left: 15", level);
        Assert.Contains("board: level 1, moves 20, score 0, goals left b1 15/15 b2 15/15, input locked", level);
        // Rows 8 and 7 are still empty and input stays locked until the first drop.
        Assert.Contains("\n8  ..   ..   ..   ..   ..   ..   ..   ..   ..\n7  ..", level);

        string closed = run.Do("wait 2", "click TapToClose");
        Assert.DoesNotContain("popup PopUpLevelStartSlidePopUp", closed);
        Assert.Contains("input locked", closed);

        // Three more seconds lets the spawners fill rows 8 and 7 by column, b6 and b7 by turns.
        // Row 6 is still Board's "242134125", so no old block moved.
        string open = run.Do("wait 3");
        Assert.Contains("moves 20, score 0, goals left b1 15/15 b2 15/15, input open", open);
        string dropped = "b6   b7   b6   b7   b6   b7   b6   b7   b6\n";
        Assert.Contains("\n8  " + dropped + "7  " + dropped + "6  b2   b4   b2   b1", open);
    }

    [Fact]
    public void AGoalNameGivenTwiceShowsItsLastCountInTheStartPopup()
    {
        using var run = GameRun.AtLevel(1);
        LevelData level = Crafted(Board, "b1_50/b2_50");
        level.goal_data = "b1_10/b1_5";
        DataManager.LevelData.UpdateLevelData(level);

        string popup = run.Do("click LevelStartButton", "wait 1");
        // Only the later count, 5, reaches the popup.
        Assert.Contains("image Goal0Icon b1\n  Goal0Count: 5\n", popup);
        Assert.Contains("button PlayButton\n", popup);
    }

    [Fact]
    public void ASwapThatLinesUpThreeScoresSpendsAMoveAndCountsGoals_OneThatDoesNotSwapsBackForFree()
    {
        using var run = GameRun.AtLevel(1);
        string before = BoardPart(run.ToLevel());

        // An equal board here, and MovesLeft 19 after one real swap below, show that the swap that
        // lined up nothing was reverted at no cost.
        Assert.Equal(before, BoardPart(Swap(run, FindSwap(linesUp: false))));

        var storage = Singleton<IngameDataStorage>.Instance;
        var hit = FindSwap(linesUp: true, storage.IsGoalBlock);
        int left = storage.collectGoals[hit.colour];
        string after = Swap(run, hit);
        int score = Singleton<ScoreManager>.Instance.totalScore.Value;
        Assert.True(score > 0);
        // Cascades may collect more of the colour, so the three lined up are a lower bound.
        Assert.True(storage.collectGoals[hit.colour] <= left - 3);
        // The screen's goal number is the 1-based position of the colour among goalBlocks' keys.
        int goal = storage.goalBlocks.Keys.ToList().IndexOf(hit.colour) + 1;
        Assert.Contains("MovesLeft: 19\n", after);
        Assert.Contains($"Goal{goal}Left: {storage.collectGoals[hit.colour]}\n", after);
        Assert.Contains($"Score: {score}\n", after);
        Assert.Contains("input open", after);
    }

    // A swipe is pressed on a block and dragged a cell's width; its angle (0 up, clockwise) picks
    // the neighbour: just past the down-right and down-left diagonals, down and left.
    [Theory]
    [InlineData(135.5f, 4, 3)]
    [InlineData(225.5f, 3, 4)]
    public void ASwipeSwapsWithTheNeighbourItPointsAt(float degree, int col, int row)
    {
        using var run = GameRun.AtLevel(1);
        run.ToLevel();
        Block swiped = GameRun.At(4, 4);
        Vector3 from = Camera.main.WorldToScreenPoint(GameRun.Slot(4, 4).transform.position);
        // A cell's width in screen pixels, from the right neighbour's x.
        float cell = Camera.main.WorldToScreenPoint(GameRun.Slot(5, 4).transform.position).x - from.x;
        // The drag is (sin, cos) times a cell, so 0 is up and angles grow clockwise. At 135.5 it
        // is (0.70, -0.71): down outweighs right, giving (4,3). At 225.5 it is (-0.71, -0.70):
        // left wins, giving (3,4).
        float rad = degree * MathF.PI / 180f;
        Input.SetMousePosition(from);
        Input.SetMouseButton(0, true);
        // One step with the button down at the block registers the press before the move.
        Engine.Step();
        Input.SetMousePosition(from + new Vector3(MathF.Sin(rad), MathF.Cos(rad), 0f) * cell);
        Engine.Step();

        // The same object, so the block itself moved to that cell.
        Assert.Same(swiped, GameRun.At(col, row));
    }

    [Fact]
    public void BlocksFallIntoTheHolesSpawnersRefillByTheDropRateAndCascadesClear()
    {
        using var run = GameRun.AtLevel(1);
        // One entry, so every column drops b6 or b7 at even odds.
        DataManager.LevelData.UpdateLevelData(Crafted(Board, "b6_50/b7_50"));
        run.ToLevel();
        // The swap clears row 0's columns 3..5; the falling blocks then clear row 6's columns
        // 4..6.
        Assert.Contains("input open", Swap(run, (5, 1, 5, 0, "b1")));

        // Old blocks have fallen into the holes of both matches; "*" is what the spawners dropped
        // (b6 or b7 only, or what those made among themselves), always above the old blocks.
        string[] expected =
        {
            "244****43",
            "3241**214",
            "242351325",
            "224134123",
            "334225253",
            "553323215",
            "343114323",
            "235245253",
            "234143442",
        };
        // Top row first: b1..b5 become their digit, an empty cell '.', any other code '*'.
        var map = Singleton<MapDataManager>.Instance;
        string[] now = Enumerable.Range(0, 9).Select(i => new string(Enumerable.Range(0, 9).Select(col =>
        {
            string code = map.getTileSlot(col, 8 - i).code;
            return code == "" ? '.' : "b1 b2 b3 b4 b5".Contains(code) ? code[1] : '*';
        }).ToArray())).ToArray();
        // Columns 4 and 5 lost two blocks and 3 and 6 one, so '*' fills rows 8 and 7 in columns 4
        // and 5 and only row 8 in columns 3 and 6.
        Assert.Equal(expected, now);
    }

    [Fact]
    public void ClearingAllGoalsPaysTheFinaleCoinsAndTheLobbyShowsTheNextLevelWithTheLifeBack()
    {
        using var run = GameRun.AtLevel(1);
        int lives = Singleton<LifeSystem>.Instance.CurrentLifeCount;
        int coins = DataManager.UserInfo.myInfo.coin;
        run.ToLevel();

        // Made reachable: one more block of the swap's colour to collect, nothing else.
        var storage = Singleton<IngameDataStorage>.Instance;
        // One goal block left to collect, of the swap's colour, so this single swap wins.
        var hit = FindSwap(linesUp: true, storage.IsGoalBlock);
        foreach (string code in storage.goalBlocks.Keys)
            storage.collectGoals[code] = code == hit.colour ? 1 : 0;

        string success = Swap(run, hit);
        Assert.Contains("popup PopUpLevelSuccess", success);
        int earned = DataManager.UserInfo.myInfo.coin - coins;
        Assert.True(earned >= FinaleController.DEF_DefaultClearRewardCoin);
        Assert.Contains($"CoinsEarned: {earned}\n", success);
        // The level counter moves to 2 as soon as the level is won.
        Assert.Equal(2, DataManager.UserInfo.GetCurrentGameLevel());

        string lobby = run.Do("wait 1", "click ContinueButton", "wait 3");
        Assert.Equal("_2_Lobby", SceneManager.GetActiveScene().name);
        Assert.Contains("PlayLevelNo: 2\n", lobby);
        // On a win the life spent at Play comes back.
        Assert.Contains($"LifeCount: {lives}\n", lobby);
        Assert.Contains($"CoinCount: {coins + earned}\n", lobby);
    }

    [Fact]
    public void OutOfMovesTheFailSlideSellsFiveMovesForThirtyGemsRefusesWithoutThemAndOtherwiseEndsTheLevel()
    {
        using var run = GameRun.AtLevel(5);
        int lives = Singleton<LifeSystem>.Instance.CurrentLifeCount;
        // Exactly the 30 gems for one purchase, so the second attempt has none.
        DataManager.UserInfo.EarnCash(30);
        run.ToLevel();
        string fail = null;
        // Three swaps bring level 5 to zero moves.
        for (int move = 0; move < 3; move++)
            fail = Swap(run, FindSwap(linesUp: true));
        Assert.Contains("popup PopUpLevelFailSlide", fail);
        Assert.Contains("board: level 5, moves 0,", fail);

        // One purchase spends the 30 gems, adds 5 moves, closes the slide and reopens input.
        string bought = run.Do("wait 1", "click BuyMovesButton", "wait 4");
        Assert.DoesNotContain("popup PopUp", bought);
        Assert.Contains("board: level 5, moves 5,", bought);
        Assert.Contains("input open", bought);
        Assert.Equal(0, DataManager.UserInfo.myInfo.cash);

        for (int move = 0; move < 5; move++)
            fail = Swap(run, FindSwap(linesUp: true));
        Assert.Contains("popup PopUpLevelFailSlide", fail);
        // Too few gems: the gem store opens over the slide, no move is added, and closing it brings the slide back.
        string refused = run.Do("wait 1", "click BuyMovesButton", "wait 1");
        Assert.Contains("popup PopUpJewelStore\n", refused);
        Assert.Contains("button Buy60\n", refused);
        Assert.Contains("popup PopUpLevelFailSlide (waiting)", refused);
        Assert.Contains("board: level 5, moves 0,", refused);
        // Closing the store brings back the slide with its GiveUpButton.
        Assert.Contains("button GiveUpButton\n", run.Do("click CloseButton", "wait 1"));

        string lobby = run.Do("click GiveUpButton", "wait 3");
        Assert.Equal("_2_Lobby", SceneManager.GetActiveScene().name);
        Assert.Contains("PlayLevelNo: 5\n", lobby);
        // Giving up keeps the same level and returns no life.
        Assert.Contains($"LifeCount: {lives - 1}\n", lobby);
    }

    [Fact]
    public void PauseThenQuitLeavesTheLevelForTheLobby()
    {
        using var run = GameRun.AtLevel(1);
        int lives = Singleton<LifeSystem>.Instance.CurrentLifeCount;
        run.ToLevel();

        Assert.Contains("popup PopUpOptionIngame", run.Do("click PauseButton"));
        Assert.Contains("popup PopUpExitIngame", run.Do("click QuitLevelButton"));
        // Quitting leaves level 1 unchanged and, like giving up, returns no life.
        string lobby = run.Do("wait 1", "click QuitButton", "wait 3");
        Assert.Equal("_2_Lobby", SceneManager.GetActiveScene().name);
        Assert.Contains("PlayLevelNo: 1\n", lobby);
        Assert.Contains($"LifeCount: {lives - 1}\n", lobby);
    }
}
