using System.Collections.Generic;
using System.Linq;
using Xunit;

// Issue 9, shuffles: a board without a move is shuffled; more than three shuffles in a row lose.
public class ShuffleTests
{
    static string Board() => string.Join("/", Singleton<MapDataManager>.Instance.GetAllSlots()
        .OrderBy(s => s.col).ThenBy(s => s.row).Select(s => s.getBlock().code + s.getBlock().Matching_Code));

    static void RunShuffleCheck() =>
        Singleton<GameManager>.Instance.getController<ShuffleChecker>().execute(default(ObserverData));

    [Fact]
    public void Level14HasNoMoveAfterItsFirstDropAndIsShuffledIntoPlay()
    {
        using var run = HintTests.PlayLevel14();
        Assert.Contains("moves 20", run.Do("wait 3"));
        Assert.Contains("input open", run.Do("wait 0"));
        Assert.Contains(Singleton<MapDataManager>.Instance.GetAllSlots(), s => s.getBlock().code != HintTests.Pattern(s.col, s.row));
    }

    [Fact]
    public void AnyOneMoveKeepsTheBoardAndNoMoveShufflesThreeTimesThenLoses()
    {
        using var run = HintTests.PlayLevel14((col, row) => (col, row) == (4, 4) ? "b1" : HintTests.Pattern(col, row));
        var boards = new[]
        {
            // A row of three by a vertical swap, at the bottom edge.
            new Dictionary<(int, int), string> { [(0, 0)] = "b1", [(1, 0)] = "b1", [(2, 0)] = "b2", [(2, 1)] = "b1" },
            // A column of three by a horizontal swap, in the top right corner.
            new Dictionary<(int, int), string> { [(8, 6)] = "b3", [(8, 7)] = "b3", [(8, 8)] = "b5", [(7, 8)] = "b3" },
            // A square of four, the moved block at its top left.
            new Dictionary<(int, int), string> { [(2, 4)] = "b4", [(3, 4)] = "b1", [(4, 4)] = "b4", [(3, 3)] = "b4", [(4, 3)] = "b4" },
            // Two special blocks side by side.
            new Dictionary<(int, int), string> { [(6, 1)] = "R1b1", [(6, 2)] = "Bb2" },
        };
        foreach (var blocks in boards)
        {
            HintTests.SetBoard(blocks);
            string before = Board();
            RunShuffleCheck();
            // Long enough for four shuffles, had one begun.
            string screen = run.Do("wait 2.5");
            Assert.Equal(before, Board());
            Assert.DoesNotContain("popup", screen);
        }

        // Near misses only: a line broken by a brick, a diagonal, a gap; one colour, so no shuffle
        // can make a move. Each shuffle takes 0.6 s; the fourth check ends the level.
        HintTests.SetBoard(new Dictionary<(int, int), string>
        {
            [(0, 0)] = "b1", [(1, 0)] = "b1", [(3, 0)] = "b1", [(5, 1)] = "b1", [(6, 2)] = "b1", [(8, 4)] = "b1", [(8, 6)] = "b1",
        });
        var blocksBefore = Singleton<MapDataManager>.Instance.GetAllSlots().Select(s => s.getBlock()).ToList();
        RunShuffleCheck();
        Assert.DoesNotContain("popup", run.Do("wait 1.7"));
        Assert.NotEqual(blocksBefore, Singleton<MapDataManager>.Instance.GetAllSlots().Select(s => s.getBlock()).ToList());
        string lost = run.Do("wait 0.5");
        Assert.Contains("popup PopUpLevelFailSlide", lost);
        Assert.Contains("moves 20", lost);
    }
}
