/*
 * Sets the engine up by hand rather than through GameRun: it resets the engine, gives it a fresh
 * data path, seeds the random generator, starts a local GameServer and loads TestIntro directly.
 * After the scene settles, it reads the lobby screen, clicks the button for level 3, and checks
 * three things: the spec request sent to the server, the test lobby flag, and the absence of new
 * LEVEL_STARTED analytics events.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using Facebook.Unity;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Issue 11, the test lobby: started as `--scene TestIntro` starts it.
public class TestLobbyTests
{
    [Fact]
    public void ALevelButtonAsksTheSpecServerAndStartsThatLevelWithoutItsAnalytics()
    {
        Engine.Reset();
        // Each run gets its own directory, named by a new GUID under the temp path, so data saved
        // by other runs is never read.
        Application.SetDataPath(Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
        // A fixed seed makes every random draw repeat identically from run to run.
        UnityEngine.Random.InitState(1);
        using GameServer server = GameServer.Start(Application.streamingAssetsPath);
        Player.ApplySettings(server.BaseUrl);
        Player.RegisterScenes();
        SceneManager.LoadScene("TestIntro");
        Player.Run(Player.SettleSeconds);
        var player = new Player();
        // Events are counted before the click, so the final assertion skips them and looks only at
        // events logged after the level started.
        int events = FB.LoggedEvents.Count;
        try
        {
            string lobby = player.Screen();
            Assert.Contains("Loading: 대기", lobby);
            Assert.Contains("button LevelButton(Clone)#120", lobby);
            Assert.Contains("LevelNo: 120", lobby);

            string level = player.Execute("click LevelButton(Clone)#3");
            Assert.Equal("Ingame_LandScape", SceneManager.GetActiveScene().name);
            Assert.Contains("board: level 3, moves 22", level);
            // This is the exact body the level button sends: a sandboxed select of the spec_game
            // row whose gid is 3.
            Assert.Contains("POST /spec {\"cmd\":\"get_data\",\"id\":0,\"sandbox\":true,\"params\":{\"op\":\"select\",\"from\":\"spec_game\",\"where\":{\"gid\":3}}}", server.Received);
            Assert.True(CustomSceneManager.IS_FROM_TEST_LOBBY);
            Assert.DoesNotContain(FB.LoggedEvents.Skip(events), e => e.Name == "LEVEL_STARTED");
        }
        finally
        {
            // The flag is never reset by the game; later tests play ordinary levels.
            CustomSceneManager.IS_FROM_TEST_LOBBY = false;
        }
    }
}
