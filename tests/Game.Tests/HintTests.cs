using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

// Issue 9, hints: after 4 idle seconds HintController pulses the best swap; a move stops it.
public class HintTests
{
    // Level 14's board: colour (col + 2*row) % 5, which leaves no swap that matches.
    internal static string Pattern(int col, int row) => "b" + ((col + 2 * row) % 5 + 1);

    // One planted b1 at (4,4): the only move is the b1 at (5,5) to (4,5), a column of three.
    static string Planted(int col, int row) => (col, row) == (4, 4) ? "b1" : Pattern(col, row);

    // The user at level 14 (first-slot tutorial done) plays it, with the board from board(col, row)
    // if given, until 3 s after the goal slide closes.
    internal static GameRun PlayLevel14(Func<int, int, string> board = null)
    {
        GameRun run = GameRun.AtLevel(14);
        // Set after the lobby has taken level 14 from the server.
        if (board != null)
            DataManager.LevelData.GetLevelData(14).block_data = string.Join("/",
                from col in Enumerable.Range(0, 9) from row in Enumerable.Range(0, 9) select board(col, row));
        run.ToLevel();
        return run;
    }

    // Puts the given blocks on the board in place; every other cell gets a gray brick, which
    // neither moves nor matches.
    internal static void SetBoard(Dictionary<(int col, int row), string> blocks)
    {
        BlockFactory factory = Singleton<BlockFactory>.Instance;
        foreach (TileSlot slot in Singleton<MapDataManager>.Instance.GetAllSlots())
        {
            Block old = slot.getBlock();
            slot.disconnectBlock();
            factory.ReturnBlock(old);
            Block block = factory.GetBlock(blocks.TryGetValue((slot.col, slot.row), out string code) ? code : "obg3");
            block.transform.SetParent(slot.transform);
            block.transform.localPosition = Vector3.zero;
            slot.connectBlock(block);
        }
    }

    internal static string Wait(GameRun run, float seconds) =>
        run.Do("wait " + seconds.ToString(CultureInfo.InvariantCulture));

    // Lets the hint countdown run out, into the first pulse.
    static string WaitForHint(GameRun run) => Wait(run, TimeManager.getRemainTime("Hint") + 0.1f);

    // The cells whose block pulses (the hint scales it below 1).
    static List<(int, int)> Pulsing() =>
        Singleton<MapDataManager>.Instance.GetAllSlots()
            .Where(s => !s.IsEmpty() && s.getBlock().transform.localScale.x < 1f)
            .Select(s => (s.col, s.row)).OrderBy(c => c).ToList();

    static List<(int, int)> Cells(params (int, int)[] cells) => cells.OrderBy(c => c).ToList();

    [Fact]
    public void AfterFourIdleSecondsTheSwapPulsesAndAMoveWaitsForTheTurnsEnd()
    {
        using var run = PlayLevel14(Planted);
        Assert.Contains("input open", run.Do("wait 0"));
        float left = TimeManager.getRemainTime("Hint");
        Assert.InRange(left, 0.1f, 4f);

        Wait(run, left - 0.05f);
        Assert.Empty(Pulsing());
        string screen = Wait(run, 0.15f);
        Assert.Equal(Cells((5, 5), (4, 4), (4, 3)), Pulsing());
        Assert.Contains("5  b1   b2   b3   b4   b5   b1!  b2   b3   b4", screen);
        Assert.Contains("4  b4   b5   b1   b2   b1!  b4   b5   b1   b2", screen);
        Assert.Contains("3  b2   b3   b4   b5   b1!  b2   b3   b4   b5", screen);
        run.Do("wait 1");
        Assert.Empty(Pulsing());

        // The swap stops the countdown until the turn is over; then it runs 4 s again.
        run.Do("tap 5 5", "tap 4 5");
        float stopped = TimeManager.getRemainTime("Hint");
        while (!TurnCompleteController.IS_TURN_COMPLETE)
        {
            Assert.Equal(stopped, TimeManager.getRemainTime("Hint"));
            Wait(run, 0.05f);
        }
        Assert.InRange(TimeManager.getRemainTime("Hint"), 3.9f, 4f);
        Assert.Contains("moves 19", run.Do("wait 0"));
    }

    [Fact]
    public void TheHintPrefersAMixThenAUfoTntRocketBoomerangAndLastAPlainMatch()
    {
        using var run = PlayLevel14(Planted);
        // Each board holds two kinds of move; the one first in the order pulses.
        var mix = new Dictionary<(int, int), string> { [(0, 0)] = "R1b1", [(1, 0)] = "Tb2" };
        // Five b3 in row 4 once the b3 at (4,5) comes down.
        var ufo = new Dictionary<(int, int), string>
        {
            [(2, 4)] = "b3", [(3, 4)] = "b3", [(4, 4)] = "b4", [(5, 4)] = "b3", [(6, 4)] = "b3", [(4, 5)] = "b3",
        };
        // An L of b5 at (0,2) once the b5 at (0,3) comes down.
        var tnt = new Dictionary<(int, int), string>
        {
            [(0, 0)] = "b5", [(0, 1)] = "b5", [(0, 2)] = "b1", [(1, 2)] = "b5", [(2, 2)] = "b5", [(0, 3)] = "b5",
        };
        // Four b2 in row 7 once the b2 at (5,8) comes down.
        var rocket = new Dictionary<(int, int), string>
        {
            [(3, 7)] = "b2", [(4, 7)] = "b2", [(5, 7)] = "b4", [(6, 7)] = "b2", [(5, 8)] = "b2",
        };
        // A square of b4 once the b4 at (2,1) moves left.
        var boomerang = new Dictionary<(int, int), string>
        {
            [(0, 0)] = "b4", [(1, 0)] = "b4", [(0, 1)] = "b4", [(1, 1)] = "b1", [(2, 1)] = "b4",
        };
        // Three b3 in column 8 once the b3 at (7,7) moves right.
        var basic = new Dictionary<(int, int), string>
        {
            [(8, 5)] = "b3", [(8, 6)] = "b3", [(8, 7)] = "b5", [(7, 7)] = "b3",
        };
        var cases = new (Dictionary<(int, int), string> better, Dictionary<(int, int), string> worse, List<(int, int)> pulsing)[]
        {
            (mix, ufo, Cells((0, 0), (1, 0))),
            (ufo, tnt, Cells((2, 4), (3, 4), (4, 5), (5, 4), (6, 4))),
            (tnt, rocket, Cells((0, 0), (0, 1), (0, 3), (1, 2), (2, 2))),
            (rocket, boomerang, Cells((3, 7), (4, 7), (5, 8), (6, 7))),
            (boomerang, basic, Cells((0, 0), (0, 1), (1, 0), (2, 1))),
        };
        foreach (var (better, worse, pulsing) in cases)
        {
            SetBoard(better.Concat(worse).ToDictionary(p => p.Key, p => p.Value));
            WaitForHint(run);
            Assert.Equal(pulsing, Pulsing());
            run.Do("wait 1");
        }
    }
}
