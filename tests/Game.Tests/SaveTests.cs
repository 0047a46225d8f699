/*
 * Tests that game state survives a restart. Each test runs the game in a GameRun over a data
 * folder, triggers focus off or quit, and reads the cache*.dat JSON files written there. It then
 * often starts a second GameRun on the same folder and checks the loaded state. FirstStartToLobby
 * and PlayLevel drive a new player through the tutorial and a level; PlayLevel parses the screen
 * text into a grid and ranks swaps with Matched.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// Issue 10, saving and loading: focus off and quit write the containers to the data folder, the next start reads them.
public class SaveTests
{
    // A first start on a new data folder, through the prologue and the first-slot tutorial (the front door, 10 coins).
    internal static GameRun FirstStartToLobby(string dataDir = null, bool withServer = true)
    {
        var run = new GameRun(withServer, dataDir);
        run.ToLobby();
        run.Do("wait 3", "click CutsceneNext", "click CutsceneNext", "wait 2",
            "click SlotIcon", "wait 1", "drag DragIcon -250 225", "wait 1", "click Item1", "click ConfirmButton", "wait 3",
            "click CutsceneNext", "wait 1", "click CutsceneNext", "wait 1", "click CutsceneNext", "wait 2");
        return run;
    }

    // Plays the open level greedily (the swap that matches the most, goal colours first) until it ends; the last screen.
    internal static string PlayLevel(GameRun run)
    {
        // A zero wait just fetches the current screen text to start from.
        string screen = run.Do("wait 0");
        // At most 200 rounds of moves or waits; after that the last screen is returned as is.
        for (int step = 0; step < 200; step++)
        {
            // The last "board: level" block is the newest board; if there is none, or a level
            // popup is shown, the level has ended.
            int at = screen.LastIndexOf("board: level", StringComparison.Ordinal);
            if (at < 0 || screen.Contains("popup PopUpLevel"))
                return screen;
            string[] lines = screen.Substring(at).Split('\n');
            // Moves are only tried while the board's header says input is open; otherwise wait a
            // second and read again.
            if (!lines[0].Contains("input open"))
            {
                screen = run.Do("wait 1");
                continue;
            }
            // Goal colours still owed: a header with "b2 5/" adds b2, while "b3 0/" adds nothing.
            var need = new HashSet<string>(Regex.Matches(lines[0], @"(b\d) (\d+)/").Where(m => m.Groups[2].Value != "0").Select(m => m.Groups[1].Value));
            var grid = new Dictionary<(int, int), string>();
            foreach (string line in lines.Skip(1))
            {
                string[] parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                // The grid ends at the first line that does not parse as a row.
                if (parts.Length < 2 || parts[1] == "1" || !int.TryParse(parts[0], out int row))
                    break;
                for (int col = 0; col + 1 < parts.Length; col++)
                {
                    Match m = Regex.Match(parts[col + 1], @"b\d");
                    // Cells without a b-digit colour stay null and are never swapped.
                    grid[(col, row)] = m.Success ? m.Value : null;
                }
            }
            (int score, (int, int) a, (int, int) b) best = (0, default, default);
            // Bottom row first, left to right, pairing each cell only with its right and upper
            // neighbour so each pair is tried once; the strict > below keeps the first pair found
            // on a tie.
            foreach (var cell in grid.Keys.OrderBy(k => k.Item2).ThenBy(k => k.Item1))
                foreach (var other in new[] { (cell.Item1 + 1, cell.Item2), (cell.Item1, cell.Item2 + 1) })
                {
                    if (!grid.ContainsKey(other) || grid[cell] == null || grid[other] == null)
                        continue;
                    var swapped = new Dictionary<(int, int), string>(grid) { [cell] = grid[other], [other] = grid[cell] };
                    int n = Matched(swapped, cell) + Matched(swapped, other);
                    // Cells matched plus 10 per swapped block whose new colour is owed, so a
                    // 3-match of an owed colour (3 + 10 = 13) beats an unowed 4-match (4); a swap
                    // that matches nothing scores 0.
                    int score = n == 0 ? 0 : n + 10 * new[] { cell, other }.Count(c => need.Contains(swapped[c]));
                    if (score > best.score)
                        best = (score, cell, other);
                }
            // No swap makes a match, so the level cannot be played further by this method.
            if (best.score == 0)
                return screen;
            run.Do($"tap {best.a.Item1} {best.a.Item2}");
            // The second tap performs the swap; the wait lets the board settle before it is read
            // again.
            screen = run.Do($"tap {best.b.Item1} {best.b.Item2}", "wait 2");
        }
        return screen;
    }

    /// <summary>
    /// Counts the cells of the lines through the given cell after a swap; a line counts only from
    /// three up.
    /// </summary>
    static int Matched(Dictionary<(int, int), string> grid, (int col, int row) at)
    {
        string code = grid[at];
        int Run(int dc, int dr)
        {
            int n = 0;
            while (grid.TryGetValue((at.col + dc * (n + 1), at.row + dr * (n + 1)), out string c) && c == code) n++;
            return n;
        }
        int h = 1 + Run(1, 0) + Run(-1, 0), v = 1 + Run(0, 1) + Run(0, -1);
        // E.g. a horizontal run of 4 and a vertical run of 2 give 4 + 0 = 4.
        return (h >= 3 ? h : 0) + (v >= 3 ? v : 0);
    }

    /// <summary>
    /// Reads one saved container from the run's data folder as JSON.
    /// </summary>
    static JObject Saved(GameRun run, string file) => JObject.Parse(File.ReadAllText(Path.Combine(run.DataDir, file)));

    [Fact]
    public void QuitSavesTheLevelCoinsLivesOptionsAndSlotThatTheNextStartLoads()
    {
        string dir;
        int coins;
        using (var first = FirstStartToLobby())
        {
            dir = first.DataDir;
            first.ToLevel();
            Assert.Contains("popup PopUpLevelSuccess", PlayLevel(first));
            string lobby = first.Do("click ContinueButton", "wait 4");
            Assert.Contains("PlayLevelNo: 2", lobby);
            first.Do("click OptionButton", "click BGMOnButton", "click CloseButton");
            first.ToLevel();
            // Leaving the level from the pause menu; the life count is 4 afterwards.
            first.Do("click PauseButton", "click QuitLevelButton", "wait 1", "click QuitButton", "wait 4");
            Assert.Equal(4, Singleton<LifeSystem>.Instance.CurrentLifeCount);
            coins = DataManager.UserInfo.myInfo.coin;
            Assert.True(coins > 800);
            try
            {
                // The quit command answers with "quit" rather than a screen.
                Assert.Equal("quit", first.Do("quit"));
            }
            finally
            {
                GameRun.ForgetQuit();
            }
            // The quit wrote the coin count held in memory at that moment.
            Assert.Equal(coins, (int)Saved(first, "cacheUserInfo.dat")["myInfo"]["coin"]);
            Assert.False(File.Exists(Path.Combine(dir, "cacheLevelData.dat")));
        }

        // A new run on the same folder loads what the first one saved.
        using var second = new GameRun(dataDir: dir);
        string screen = second.ToLobby();
        // The server stand-in of this run does not know the first run's ca_uid, so the login keeps the saved user.
        Assert.Contains("PlayLevelNo: 2\n", screen);
        Assert.Contains("LifeCount: 4\n", screen);
        Assert.Contains("CoinCount: " + coins + "\n", screen);
        Assert.False(DataManager.GameInfo.Option_BGM);
        Assert.Contains("slot Front door: ItemSelected price 10 item 1", screen);
        // The tutorial cutscenes are not shown again on this start.
        Assert.DoesNotContain("button CutsceneNext", second.Do("wait 3"));
    }

    [Fact]
    public void ASavedPlayerUnknownToAFreshServerDecoratesWithTheServerOnAndKeepsTheSlotAndCoins()
    {
        string dir;
        using (var first = GameRun.AtLevel(1))
        {
            dir = first.DataDir;
            string screen = first.Decorate("Front door", 2);
            // Decorating the front door with item 2 charges its price of 10.
            Assert.StartsWith("slot Front door: ItemSelected price 10 item 2", LobbyRun.SlotLine(screen, "Front door"));
            Assert.Contains("CoinCount: 790\n", screen);
            // Losing focus writes the containers before this run is disposed.
            Engine.SetFocus(false);
        }

        using var second = new GameRun(dataDir: dir);
        string lobby = second.ToLobby();
        Assert.StartsWith("slot Front door: ItemSelected price 10 item 2", LobbyRun.SlotLine(lobby, "Front door"));
        Assert.Contains("CoinCount: 790\n", lobby);
    }

    [Fact]
    public void FocusOffWritesEachContainerAndTheNextStartReadsTheSameValues()
    {
        string dir;
        var saved = new Dictionary<string, JObject>();
        // The saved user starts with 4321 coins.
        using (var first = GameRun.AtLevel(3, user => user["myInfo"]["coin"] = 4321))
        {
            dir = first.DataDir;
            DataManager.UserInfo.EarnCash(7);
            DataManager.UserInfo.statisticInfo.current_level_fail_count = 2;
            DataManager.GameInfo.Option_SFX = false;
            DataManager.EpisodeProgress.CurrentEpisodeProgressInfo.UpdateSlotItem(0, 1);
            // The three containers are read right after focus off, before the run ends.
            Engine.SetFocus(false);
            foreach (string file in new[] { "cacheUserInfo.dat", "cacheGameInfo.dat", "cacheEpisodeProgress.dat" })
                saved[file] = Saved(first, file);
        }

        using var second = new GameRun(dataDir: dir);
        second.Do("wait 3");
        Assert.True(Singleton<DataManager>.Instance.IsReady());
        JObject user = JObject.Parse(JsonUtility.ToJson(DataManager.UserInfo));
        // The login brings the lives up to the clock again; their count is what was saved.
        Assert.Equal((int)saved["cacheUserInfo.dat"]["lifeData"]["life_count"], (int)user["lifeData"]["life_count"]);
        // Both sides drop lifeData so the remaining JSON must match exactly.
        user.Remove("lifeData");
        saved["cacheUserInfo.dat"].Remove("lifeData");
        Assert.Equal(saved["cacheUserInfo.dat"].ToString(), user.ToString());
        Assert.Equal(saved["cacheGameInfo.dat"].ToString(), JObject.Parse(JsonUtility.ToJson(DataManager.GameInfo)).ToString());
        Assert.Equal(saved["cacheEpisodeProgress.dat"].ToString(), JObject.Parse(JsonUtility.ToJson(DataManager.EpisodeProgress)).ToString());
        // The cash of 7 comes from EarnCash above.
        Assert.Equal((4321, 3, 7), (DataManager.UserInfo.myInfo.coin, DataManager.UserInfo.GetCurrentGameLevel(), DataManager.UserInfo.myInfo.cash));
        Assert.False(DataManager.GameInfo.Option_SFX);
        Assert.Equal(2, DataManager.EpisodeProgress.CurrentEpisodeProgressInfo.GetSlotItemList()[0]);
    }

    [Fact]
    public void NothingIsSavedFromTheLoginSceneAndTheLevelCacheIsNeverWritten()
    {
        using var run = new GameRun();
        // In the login scene neither focus change writes any container.
        run.Do("wait 3", "focus off", "focus on");
        Assert.Empty(Directory.GetFiles(run.DataDir, "cache*.dat"));

        run.Do("click StartButton", "wait 2", "focus off");
        // File names are sorted so the comparison does not depend on directory order.
        Assert.Equal(new[] { "cacheEpisodeProgress.dat", "cacheGameInfo.dat", "cacheUserInfo.dat" },
            Directory.GetFiles(run.DataDir, "cache*.dat").Select(Path.GetFileName).OrderBy(n => n));
        // The first start stamps regDate and saves the user as a returning one.
        JObject user = Saved(run, "cacheUserInfo.dat");
        Assert.False((bool)user["is_new"]);
        Assert.True((long)user["regDate"] > 0);
    }
}
