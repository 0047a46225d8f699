using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using Example;
using NorlaNex.Popup;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;

// A fresh game run for a test: a clean engine, a new data folder, the server stand-in, the scenes
// of example/, started at _0_Init as the player would.
public sealed class GameRun : IDisposable
{
    public readonly Player Player = new Player();
    public readonly GameServer Server;
    public readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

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

    // The game's own statics as a new process has them: PopupManager would still hold a popup left
    // open by an earlier run, the signal and event tables the listeners of a level left unfinished,
    // and a quit leaves every singleton type refusing its instance.
    public static void Forget()
    {
        PopupManager.Instance.ClearAll();
        SignalManager<List<TileSlot>>.RemoveAllListener(MatchingController.MATCHING_FAIL);
        SignalManager<GoalCollectingData>.RemoveAllListener(SignalTypes.UPDATE_GOAL_BLOCK_DISPLAY);
        SignalManager<int>.RemoveAllListener(BlockSpawner.SIGNAL_START_CREATE_FLAMINGO);
        ((System.Collections.IDictionary)typeof(EventDispatcher).GetField("_listeners", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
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
