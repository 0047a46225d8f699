using System;
using System.IO;
using Example;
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

    public void Dispose()
    {
        Server?.Stop();
    }
}
