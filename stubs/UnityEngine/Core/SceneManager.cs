// Stand-in for UnityEngine.SceneManagement: scenes are builders that example/ (or a test) registers by name (engine not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal int handle;
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<(string name, AsyncOperation op)> pending = new List<(string, AsyncOperation)>();
        static int lastHandle;
        internal static Scene activeScene = new Scene { name = "" };

        public static void RegisterScene(string name, Action build) => builders[name] = build;

        public static Scene GetActiveScene() => activeScene;

        // Like Unity, the switch happens at the start of the next frame.
        public static void LoadScene(string sceneName) => Queue(sceneName);

        // Reaches progress 0.9 on the next frame and switches then, or on the first frame after allowSceneActivation is set.
        public static AsyncOperation LoadSceneAsync(string sceneName) => Queue(sceneName);

        static AsyncOperation Queue(string sceneName)
        {
            if (!builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation();
            pending.Add((sceneName, op));
            return op;
        }

        internal static void ProcessPending()
        {
            while (pending.Count > 0)
            {
                var (sceneName, op) = pending[0];
                op.progress = 0.9f;
                if (!op.allowSceneActivation) return;
                pending.RemoveAt(0);
                Activate(sceneName);
                op.progress = 1f;
                op.isDone = true;
            }
        }

        // The old scene's objects go (not DontDestroyOnLoad ones), then the builder runs; its objects
        // get Awake/OnEnable once it has finished, as when Unity loads a scene.
        static void Activate(string sceneName)
        {
            foreach (GameObject g in Engine.live.ToArray())
                if (!g.destroyed && !g.inPrefab && g.tr.parentT == null && g.sceneId != Engine.DontDestroyScene)
                    Engine.DestroyNow(g);
            activeScene = new Scene { handle = ++lastHandle, name = sceneName };
            Engine.building++;
            try { builders[sceneName](); }
            catch (Exception e) { Debug.ReportException(e, null); }
            finally { Engine.building--; }
            Engine.SyncAll();
        }

        internal static void Clear()
        {
            builders.Clear();
            pending.Clear();
            activeScene = new Scene { handle = ++lastHandle, name = "" };
        }
    }
}
