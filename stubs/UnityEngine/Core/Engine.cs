// The stand-in's own frame loop (Unity's player loop is not available here): messages, time, destroys, scenes.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FixedStep = 1f / 60f;
        internal const int DontDestroyScene = -1;

        // Raised once per frame after coroutines, before LateUpdate (tweens, Rx timers, HTTP callbacks).
        public static event Action FrameUpdate;
        public static bool QuitRequested { get; internal set; }
        // Incremented by Reset(): whoever subscribed to FrameUpdate compares a saved copy to re-subscribe.
        public static int Generation { get; private set; }

        internal static readonly List<GameObject> live = new List<GameObject>();
        internal static int building;
        internal static int frame;
        internal static double timeD;
        internal static bool inFixedUpdate;
        internal static Thread mainThread;
        static double fixedAccum;
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        static readonly List<(Object obj, double due)> doomed = new List<(Object, double)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        // One frame: Post queue, scene loads, Start, FixedUpdate, Update, coroutines and Invoke,
        // FrameUpdate, LateUpdate, end-of-frame coroutines, then the destroyed objects go.
        public static void Step()
        {
            mainThread = Thread.CurrentThread;
            frame++;
            // Time here advances exactly 1/60 s per Step, however much wall-clock time passes,
            // unlike Unity, whose frame time follows real time.
            timeD = frame * (double)FixedStep;
            Input.NextFrame();
            // Unlike Unity, whose frame loop never waits on a web request, each Step blocks for up
            // to 30 seconds until every BeginWork has been matched by an EndWork.
            SpinWait.SpinUntil(() => Volatile.Read(ref pendingWork) <= 0, 30000);
            for (int n = posted.Count; n > 0 && posted.TryDequeue(out Action a); n--)
            {
                try { a(); }
                catch (Exception e) { Debug.ReportException(e, null); }
            }
            SceneManager.ProcessPending();
            RunStarts();
            fixedAccum += FixedStep;
            // With the default fixedDeltaTime of 0.02 and 1/60 added per Step, FixedUpdate runs
            // five times in every six Steps and not at all on the first; the 1e-7 slack lets the
            // sixth Step's accumulator, 0.02 less rounding error, still count.
            while (fixedAccum >= Time.fixedDeltaTime - 1e-7)
            {
                fixedAccum -= Time.fixedDeltaTime;
                inFixedUpdate = true;
                Broadcast("FixedUpdate");
                inFixedUpdate = false;
            }
            Broadcast("Update");
            Coroutines.Run(false);
            Action frameUpdate = FrameUpdate;
            if (frameUpdate != null)
                foreach (Action h in frameUpdate.GetInvocationList())
                {
                    try { ((Action)h)(); }
                    catch (Exception e) { Debug.ReportException(e, null); }
                }
            Broadcast("LateUpdate");
            GUI.Drawn.Clear();
            // OnGUI is sent once per frame here, unlike Unity, which calls it several times per
            // frame, once for each GUI event such as layout and repaint.
            Broadcast("OnGUI");
            Coroutines.Run(true);
            ProcessDestroys();
            Compact();
        }

        // Thread-safe; runs on the frame loop at the start of the next Step().
        public static void Post(Action action) => posted.Enqueue(action);

        // Work started off the frame loop (an HTTP call). Step waits for it, so that its answer
        // lands on the next frame and a run is repeatable.
        static int pendingWork;
        public static void BeginWork() => Interlocked.Increment(ref pendingWork);
        public static void EndWork(Action action)
        {
            posted.Enqueue(action);
            Interlocked.Decrement(ref pendingWork);
        }

        // Every live, non-prefab GameObject (scenes and DontDestroyOnLoad), in creation order.
        public static List<GameObject> SceneObjects() => live.Where(g => !g.destroyed && !g.inPrefab).ToList();

        public static void SetFocus(bool focus)
        {
            MonoBehaviour[] active = AllBehaviours().Where(b => b.enabledState).ToArray();
            // Losing focus: OnApplicationFocus(false) then OnApplicationPause(true); regaining it the other way round.
            string first = focus ? "OnApplicationPause" : "OnApplicationFocus";
            string second = focus ? "OnApplicationFocus" : "OnApplicationPause";
            foreach (MonoBehaviour b in active) Send(b, first, false);
            foreach (MonoBehaviour b in active) Send(b, second, true);
        }

        internal static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            foreach (MonoBehaviour b in AllBehaviours().Where(b => b.awoken).ToArray())
                Send(b, "OnApplicationQuit");
        }

        // A clean engine: every object destroyed (their OnDisable/OnDestroy run), time, scenes, queues,
        // input, Resources, screen, logger and FrameUpdate handlers back to the start.
        public static void Reset()
        {
            building = 0;
            foreach (GameObject g in live.ToArray())
                if (!g.destroyed && g.tr.parentT == null) DestroyNow(g);
            foreach (GameObject g in live)
            {
                g.destroyed = true;
                foreach (Component c in g.components) c.destroyed = true;
            }
            live.Clear();
            doomed.Clear();
            startQueue.Clear();
            posted.Clear();
            pendingWork = 0;
            Coroutines.Clear();
            frame = 0;
            timeD = 0;
            fixedAccum = 0;
            mainThread = null;
            Time.fixedDeltaTime = 0.02f;
            SceneManager.Clear();
            Resources.Clear();
            Input.Clear();
            Screen.Clear();
            Application.Clear();
            PlayerPrefs.Forget();
            Debug.unityLogger.logEnabled = true;
            FrameUpdate = null;
            QuitRequested = false;
            Generation++;
        }

        static IEnumerable<MonoBehaviour> AllBehaviours() =>
            live.ToArray().Where(g => !g.destroyed && !g.inPrefab).SelectMany(g => g.components.OfType<MonoBehaviour>());

        internal static void Register(GameObject go)
        {
            go.sceneId = SceneManager.activeScene.handle;
            if (go.inPrefab) return;
            go.listed = true;
            live.Add(go);
        }

        static void Compact()
        {
            live.RemoveAll(g =>
            {
                bool drop = g.destroyed || g.inPrefab;
                if (drop) g.listed = false;
                return drop;
            });
        }

        // After SetParent: prefab membership follows the new parent, then messages follow the new activity.
        internal static void Reparented(GameObject go)
        {
            Transform p = go.tr.parentT;
            SetPrefabFlag(go, p != null && p.go.inPrefab);
            SyncTree(go);
        }

        static void SetPrefabFlag(GameObject g, bool parentInPrefab)
        {
            bool v = g.prefabRoot || parentInPrefab;
            if (v == g.inPrefab) return;
            g.inPrefab = v;
            if (!v && !g.listed)
            {
                g.listed = true;
                live.Add(g);
            }
            foreach (Transform c in g.tr.children) SetPrefabFlag(c.go, v);
        }

        // ---- messages ----

        // Awake once the object is first active, then OnEnable/OnDisable as activity and enabled change.
        internal static void Sync(MonoBehaviour b)
        {
            if (building > 0 || b.destroyed || b.go == null || b.go.dying) return;
            bool active = b.go.activeInHierarchy;
            if (active && !b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
                if (b.destroyed) return;
                active = b.go.activeInHierarchy;
            }
            bool want = active && b.awoken && b.enabledField;
            if (want != b.enabledState)
            {
                b.enabledState = want;
                if (want && !b.started && !b.startQueued)
                {
                    b.startQueued = true;
                    startQueue.Add(b);
                }
                Send(b, want ? "OnEnable" : "OnDisable");
            }
            if (!b.go.activeInHierarchy) Coroutines.StopAll(b);
        }

        internal static void SyncTree(GameObject go)
        {
            if (building > 0 || go.destroyed) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour b) Sync(b);
            foreach (Transform child in go.tr.children.ToArray())
                SyncTree(child.go);
        }

        internal static void SyncAll()
        {
            foreach (GameObject g in live.ToArray())
                if (g.tr.parentT == null) SyncTree(g);
        }

        // Start before the first Update: behaviours that became active and enabled since the last frame, in that order.
        static void RunStarts()
        {
            for (int pass = 0; pass < 10 && startQueue.Count > 0; pass++)
            {
                MonoBehaviour[] batch = startQueue.ToArray();
                startQueue.Clear();
                foreach (MonoBehaviour b in batch)
                {
                    b.startQueued = false;
                    if (b.destroyed || b.started || !b.enabledState) continue;
                    b.started = true;
                    Send(b, "Start");
                }
            }
        }

        static void Broadcast(string message)
        {
            foreach (GameObject g in live.ToArray())
            {
                if (g.destroyed) continue;
                List<Component> comps = g.components;
                for (int i = 0; i < comps.Count; i++)
                    if (comps[i] is MonoBehaviour b && b.started && b.enabledState && !b.destroyed)
                    {
                        MethodInfo m = FindMessage(b.GetType(), message);
                        if (m != null) Call(b, m, null);
                    }
            }
        }

        internal static void Send(MonoBehaviour b, string message, object arg = null)
        {
            MethodInfo m = FindMessage(b.GetType(), message);
            if (m != null) Call(b, m, arg);
        }

        // The most derived method of that name, of any visibility, with at most one parameter.
        internal static MethodInfo FindMessage(Type type, string name)
        {
            lock (messages)
            {
                if (messages.TryGetValue((type, name), out MethodInfo found)) return found;
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    found = t.GetMethods(flags).FirstOrDefault(mi => mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length <= 1);
                messages[(type, name)] = found;
                return found;
            }
        }

        // An exception in a message is logged and the frame goes on, as in Unity.
        internal static void Call(MonoBehaviour b, MethodInfo m, object arg)
        {
            try
            {
                object[] args = m.GetParameters().Length == 1 ? new[] { arg } : null;
                object r = m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);
                // Any message that returns IEnumerator starts a coroutine here, including Awake
                // and Update on every call, whereas Unity runs only Start and a few event messages
                // as coroutines.
                if (r is IEnumerator e) b.StartCoroutine(e);
            }
            catch (Exception e) { Debug.ReportException(e, b); }
        }

        // ---- destruction ----

        internal static void Destroy(Object obj, float delay)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            doomed.Add((obj, timeD + Math.Max(0f, delay)));
        }

        static void ProcessDestroys()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                var due = doomed.Where(d => d.due <= timeD + 1e-9).ToList();
                if (due.Count == 0) return;
                doomed.RemoveAll(d => d.due <= timeD + 1e-9);
                foreach (var d in due) DestroyNow(d.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go) DestroyTree(go);
            else if (obj is Component c && c.go != null) DestroyComponent(c);
            else obj.destroyed = true;
        }

        // The object and everything under it: OnDisable for all, then OnDestroy for all, then Destroyed.
        static void DestroyTree(GameObject root)
        {
            var all = new List<GameObject>();
            void Collect(GameObject g) { all.Add(g); foreach (Transform c in g.tr.children) Collect(c.go); }
            Collect(root);
            foreach (GameObject g in all) g.dying = true;
            foreach (GameObject g in all)
                foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToArray())
                    if (b.enabledState) { b.enabledState = false; Send(b, "OnDisable"); }
            foreach (GameObject g in all)
                foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToArray())
                    if (b.awoken && !b.destroyed) Send(b, "OnDestroy");
            foreach (GameObject g in all)
            {
                foreach (Component c in g.components)
                {
                    if (c is MonoBehaviour b) Coroutines.StopAll(b);
                    c.destroyed = true;
                }
                g.destroyed = true;
            }
            root.tr.parentT?.children.Remove(root.tr);
            foreach (GameObject g in all) g.RaiseDestroyed();
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour b)
            {
                if (b.enabledState) { b.enabledState = false; Send(b, "OnDisable"); }
                if (b.awoken) Send(b, "OnDestroy");
                Coroutines.StopAll(b);
            }
            c.destroyed = true;
            c.go.components.Remove(c);
        }
    }
}
