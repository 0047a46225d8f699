// The game as a console program: starts the server stand-in, the first scene, and the command loop.
//   dotnet run --project example -- [--data DIR] [--seed N] [--scene NAME] [--no-server]
using System;
using System.IO;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    public static class Program
    {
        // A closed local port: with --no-server every call fails as when the phone is offline.
        public const string NoServerUrl = "http://127.0.0.1:9";

        public static int Main(string[] args)
        {
            string data = Path.Combine(AppContext.BaseDirectory, "data");
            string scene = InitSceneBuilder.Name;
            bool noServer = false;
            int? seed = null;
            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--data" when value != null: data = value; i++; break;
                    case "--seed" when value != null && int.TryParse(value, out int n): seed = n; i++; break;
                    case "--scene" when value != null: scene = value; i++; break;
                    case "--no-server": noServer = true; break;
                    default:
                        Console.Error.WriteLine("usage: Example [--data DIR] [--seed N] [--scene NAME] [--no-server]");
                        return 2;
                }
            }

            Application.SetDataPath(Path.GetFullPath(data));
            if (seed.HasValue)
                UnityEngine.Random.InitState(seed.Value);

            GameServer server = noServer ? null : GameServer.Start(Application.streamingAssetsPath);
            try
            {
                Player.ApplySettings(server != null ? server.BaseUrl : NoServerUrl);
                Player.RegisterScenes();
                SceneManager.LoadScene(scene);
                Player.Run(Player.SettleSeconds);
                new Player().Loop(Console.In, Console.Out);
            }
            finally
            {
                server?.Stop();
            }
            return 0;
        }
    }
}
