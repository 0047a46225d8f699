// Stand-in for UnityEngine's coroutines, yield instructions, AsyncOperation and Invoke, run by Engine.Step() (engine not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done, endOfFrame;
        internal Coroutine waitFor, nested;
        internal AsyncOperation operation;
        internal int resumeFrame;
        internal double resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    // Subclasses (UnityWebRequestAsyncOperation) finish it by setting isDone / progress.
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Unity's AsyncOperation also has a completed event and a priority property. This stub has
        /// neither, so code that uses them will not compile against it.
        /// </summary>
        public bool isDone { get; protected internal set; }
        public float progress { get; protected internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> all = new List<Coroutine>();
        sealed class Invocation { internal MonoBehaviour target; internal string method; internal double due; internal int frame; }
        static readonly List<Invocation> invokes = new List<Invocation>();
        static bool endPhase;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner.go == null || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine);
            all.Add(c);
            (owner.routines ??= new List<Coroutine>()).Add(c);
            Resume(c);
            return c;
        }

        // Runs the routine to its next yield and records what it waits for.
        static void Resume(Coroutine c)
        {
            object y;
            try
            {
                if (!c.routine.MoveNext()) { Finish(c); return; }
                y = c.routine.Current;
            }
            catch (Exception e)
            {
                Debug.ReportException(e, c.owner);
                Finish(c);
                return;
            }
            if (c.done) return;
            c.waitFor = c.nested = null;
            c.operation = null;
            c.endOfFrame = false;
            c.resumeTime = 0;
            c.resumeFrame = Engine.frame + 1;
            switch (y)
            {
                case WaitForSeconds w: c.resumeTime = Engine.timeD + w.seconds; break;
                case WaitForEndOfFrame _:
                    c.endOfFrame = true;
                    if (!endPhase) c.resumeFrame = Engine.frame;
                    break;
                case Coroutine other: c.waitFor = other; break;
                case IEnumerator inner: c.waitFor = c.nested = Start(c.owner, inner); break;
                case AsyncOperation op: c.operation = op; break;
            }
        }

        static bool Ready(Coroutine c)
        {
            if (c.waitFor != null) return !endPhase && c.waitFor.done;
            if (c.operation != null) return !endPhase && c.operation.isDone;
            return c.endOfFrame == endPhase && Engine.frame >= c.resumeFrame && Engine.timeD >= c.resumeTime - 1e-9;
        }

        // Normal phase after Update (with Invoke), end phase after LateUpdate.
        internal static void Run(bool endOfFrame)
        {
            endPhase = endOfFrame;
            foreach (Coroutine c in all.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || c.owner.go == null || !c.owner.go.activeInHierarchy) Stop(c);
                else if (Ready(c)) Resume(c);
            }
            all.RemoveAll(c => c.done);
            if (!endOfFrame) RunInvokes();
            endPhase = false;
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            c.owner.routines?.Remove(c);
        }

        internal static void Stop(Coroutine c)
        {
            if (c.done) return;
            Finish(c);
            if (c.nested != null) Stop(c.nested);
        }

        internal static void StopAll(MonoBehaviour b)
        {
            if (b.routines == null || b.routines.Count == 0) return;
            foreach (Coroutine c in b.routines.ToArray()) Stop(c);
        }

        internal static void Invoke(MonoBehaviour b, string method, float time) =>
            invokes.Add(new Invocation { target = b, method = method, due = Engine.timeD + time, frame = Engine.frame });

        internal static void CancelInvoke(MonoBehaviour b) =>
            invokes.RemoveAll(i => ReferenceEquals(i.target, b));

        static void RunInvokes()
        {
            foreach (Invocation inv in invokes.ToArray())
            {
                if (!invokes.Contains(inv)) continue;
                if (inv.target.destroyed) { invokes.Remove(inv); continue; }
                if (Engine.frame <= inv.frame || Engine.timeD < inv.due - 1e-9) continue;
                invokes.Remove(inv);
                MethodInfo m = Engine.FindMessage(inv.target.GetType(), inv.method);
                if (m == null) Debug.LogError("Trying to Invoke method: " + inv.target.GetType().Name + "." + inv.method + " couldn't be called.");
                else Engine.Call(inv.target, m, null);
            }
        }

        internal static void Clear()
        {
            all.Clear();
            invokes.Clear();
            endPhase = false;
        }
    }
}
