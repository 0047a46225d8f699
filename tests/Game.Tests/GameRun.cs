using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using Example;
using NorlaNex.Popup;
using GameServerStandIn;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// A fresh game run for a test: a clean engine, a new data folder, the server stand-in, the scenes
// of example/, started at _0_Init as the player would.
public sealed class GameRun : IDisposable
{
    public readonly Player Player = new Player();
    public readonly GameServer Server;
    public readonly string DataDir = NewDataDir();

    public GameRun(bool withServer = true, string dataDir = null)
    {
        Engine.Reset();
        Forget();
        if (dataDir != null) DataDir = dataDir;
        Application.SetDataPath(DataDir);
        UnityEngine.Random.InitState(1);
        Server = withServer ? GameServer.Start(Application.streamingAssetsPath) : null;
        Player.ApplySettings(Server != null ? Server.BaseUrl : Program.NoServerUrl);
        Player.RegisterScenes();
        SceneManager.LoadScene("_0_Init");
        Player.Run(Player.SettleSeconds);
    }

    public string Do(params string[] commands)
    {
        string screen = null;
        foreach (string command in commands) screen = Player.Execute(command);
        return screen;
    }

    // From the title to the lobby.
    public string ToLobby() => Do("wait 3", "click StartButton", "wait 2");

    // From the lobby through the start popup and the goal slide until input opens.
    public string ToLevel() => Do("click LevelStartButton", "click PlayButton", "wait 2", "click TapToClose", "wait 3");

    // A new folder under the temp folder's game-tests (made when first written to).
    public static string NewDataDir() => Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    // A game in the lobby past the prologue, its user the shipped one as "local1" (unknown to the
    // server stand-in, so the login keeps it) at the level, first-slot tutorial done. user edits
    // the JSON before it is written; dataDir may hold other files already.
    public static GameRun AtLevel(int level, Action<JObject> user = null, string dataDir = null)
    {
        string dir = dataDir ?? NewDataDir();
        Directory.CreateDirectory(dir);
        JObject json = JObject.Parse(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "cacheUserInfo.dat")));
        json["myInfo"]["ca_uid"] = "local1";
        json["myInfo"]["current_game_level"] = level;
        json["tutorialProgressList"] = new JArray((int)Enum_TutorialCode.FirstSlot);
        user?.Invoke(json);
        File.WriteAllText(Path.Combine(dir, "cacheUserInfo.dat"), json.ToString());
        var run = new GameRun(dataDir: dir);
        run.ToLobby();
        run.Do("wait 3", "click CutsceneNext", "click CutsceneNext", "wait 2");
        return run;
    }

    // The same, then into the level until input opens.
    public static GameRun InLevel(int level, Action<JObject> user = null)
    {
        GameRun run = AtLevel(level, user);
        string screen = run.ToLevel();
        Assert.Contains("board: level " + level, screen);
        Assert.Contains("input open", screen);
        return run;
    }

    public static TileSlot Slot(int col, int row) => Singleton<MapDataManager>.Instance.getTileSlot(col, row);
    public static Block At(int col, int row) => Slot(col, row).getBlock();

    // The game's own statics as a new process has them: PopupManager would still hold a popup left
    // open by an earlier run, the signal tables the listeners of a level left unfinished,
    // and a quit leaves every singleton type refusing its instance.
    public static void Forget()
    {
        PopupManager.Instance.ClearAll();
        SignalManager<List<TileSlot>>.RemoveAllListener(MatchingController.MATCHING_FAIL);
        SignalManager<GoalCollectingData>.RemoveAllListener(SignalTypes.UPDATE_GOAL_BLOCK_DISPLAY);
        SignalManager<int>.RemoveAllListener(BlockSpawner.SIGNAL_START_CREATE_FLAMINGO);
        ForgetQuit();
    }

    // Singleton<T>.applicationIsQuitting is static per T: turned back off for every singleton type.
    public static void ForgetQuit()
    {
        foreach (Type type in typeof(DataManager).Assembly.GetTypes().Concat(typeof(Player).Assembly.GetTypes()))
            for (Type t = type.BaseType; t != null; t = t.BaseType)
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Singleton<>) && !t.ContainsGenericParameters)
                    t.GetField("applicationIsQuitting", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
    }

    public void Dispose()
    {
        Server?.Stop();
    }
}
