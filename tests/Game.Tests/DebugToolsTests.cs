/*
 * Drives the level scene's debug controls through GameRun command strings and reads the results
 * from the printed board and from At. Test buttons and cheat buttons place special blocks, and the
 * cheat panel is absent until UIIngameMain.ShowCheat is called. TestBlockMaker places blocks at
 * given cells. Capture posts the screen to the test server, whose received requests are checked.
 * The last test needs no game run: it covers SROptions' change event and SRFileUtil's size text.
 */
using System.Collections.Generic;
using SRDebugger;
using UnityEngine.SceneManagement;
using Xunit;
using static GameRun;

// Issue 11, the makers' debug tools in the level scene, and SRDebugger.
public class DebugToolsTests
{
    [Fact]
    public void TestButtonsPlaceAUfoARocketAndATntAndItsLevelStartFindsNoLobbySceneToLeaveFor()
    {
        using var run = InLevel(1);

        string board = run.Do("click TestUFO", "click TestRocket", "click TestTNT");
        // Each board row prints its row number and then one cell per column, starting from column
        // 0.
        Assert.Contains("5  b1   b5   b3   b2   R0   u2", board);
        Assert.Contains("6  b3   b3   b1   b4   T ", board);
        // The T is the fifth cell of row 6, which is column 4 counting from 0, matching At(4, 6).
        Assert.IsType<BlockTNT>(At(4, 6));

        run.Do("click TestLevelStart");
        // The level scene stays active after TestLevelStart.
        Assert.Equal("Ingame_LandScape", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void CheatButtonsAndTheBlockMakerSpawnAtTheirCellsAndSetTheMovesToThree()
    {
        using var run = InLevel(1);
        // The cheat buttons are not on the screen until ShowCheat opens the panel.
        Assert.DoesNotContain("CheatUFO", run.Do("wait 0"));
        UnityEngine.Object.FindObjectOfType<UIIngameMain>().ShowCheat();

        string board = run.Do("click CheatBoomerang", "click CheatRocket", "click CheatTNT");
        Assert.Contains("5  R1b1 R1b1 R1b1 R1b1 b5   Tb1  Bb1", board);
        board = run.Do("click CheatRope");
        Assert.Contains("under covers: 5,5 T", board);
        board = run.Do("click CheatCushion", "click CheatCement", "click CheatMoveCountTo3");
        Assert.Contains("moves 3,", board);
        Assert.Contains("5  obr5 obr5 obr5 obr5 obr5 ocu", board);

        TestBlockMaker maker = UnityEngine.Object.FindObjectOfType<TestBlockMaker>();
        // Block codes come from GameDefine, and the cells are given as (column, row) as in At.
        maker.CreateBlock(2, 2, GameDefine.ROCKET);
        maker.CreateBlock(3, 3, GameDefine.TNT);
        maker.CreateBlock(6, 6, GameDefine.UFO);
        board = run.Do("wait 0.5");
        Assert.Contains("2  b2   b5   R1b1", board);
        Assert.Contains("3  b5   b5   b3   Tb1", board);
        Assert.IsType<BlockUFO>(At(6, 6));
    }

    [Fact]
    public void TheCaptureUploadsTheScreenAsAJpgWithItsFields()
    {
        using var run = InLevel(1);
        Assert.Contains("button Capture (gui)", run.Do("click Capture", "wait 1"));

        // The screenshot part shows file.dat, the file name AddBinaryData uses when none is given;
        // the request also carries the level, version and app fields.
        Assert.Contains(run.Server.Received, r => r.StartsWith(
            "POST /upload level=2 version=development app_name_abbrev=blc screenshot=[file file.dat, "));
    }

    [Fact]
    public void SROptionsTellOfChangedOptionsAndFileSizesReadAsText()
    {
        var changed = new List<string>();
        SROptions.Current.PropertyChanged += (sender, name) => changed.Add(name);
        // Raising the change by name reaches the subscriber once with exactly that name.
        SROptions.Current.OnPropertyChanged("Speed");
        Assert.Equal(new[] { "Speed" }, changed);

        Assert.Equal("512 B", SRFileUtil.GetBytesReadable(512));
        // Sizes are counted in steps of 1024: 1536 / 1024 = 1.5 KB and 3145728 / 1048576 = 3 MB,
        // and a whole number prints with no decimals.
        Assert.Equal("1.5 KB", SRFileUtil.GetBytesReadable(1536));
        Assert.Equal("3 MB", SRFileUtil.GetBytesReadable(3145728));
    }
}
