// Stand-in for Unity's coroutines: YieldInstruction, WaitForSeconds, Coroutine, AsyncOperation, and the
// scheduler that resumes them each frame after Update.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Only 0 until done, then 1; Unity's progress also reports values in between while the
        /// operation runs.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly List<Coroutine> waiters = new List<Coroutine>();
        internal bool done, running, stopRequested;
        internal int resumeFrame;
        internal float resumeTime;
        internal Coroutine waitFor;
        internal AsyncOperation waitOp;

        internal Coroutine() { }
    }

    /// <summary>
    /// Runs a coroutine to its first yield at once; then resumes it after Update: null on the next frame,
    /// WaitForSeconds once game time has passed, a Coroutine when it ends (at that moment), a nested
    /// IEnumerator at once as part of this one, an AsyncOperation when it is done.
    /// </summary>
    internal static class Scheduler
    {
        static readonly List<Coroutine> s_All = new List<Coroutine>();

        internal static void Reset()
        {
            s_All.Clear();
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner };
            if (routine == null) return c;
            c.stack.Push(routine);
            s_All.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(Coroutine c)
        {
            if (c.done) return;
            if (c.running) c.stopRequested = true;
            else Kill(c);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var c in s_All.Where(c => c.owner == (object)owner).ToList()) Stop(c);
        }

        internal static void Tick()
        {
            foreach (var c in s_All.ToList())
            {
                if (c.done || c.waitFor != null) continue;
                if (c.waitOp != null)
                {
                    if (!c.waitOp.isDone) continue;
                    c.waitOp = null;
                }
                else if (Time.frameCount < c.resumeFrame || Time.time + 1e-5f < c.resumeTime) continue;
                Step(c);
            }
        }

        static void Step(Coroutine c)
        {
            c.running = true;
            c.resumeTime = 0;
            while (true)
            {
                var top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Host.LogException(e);
                    c.running = false;
                    Kill(c);
                    return;
                }
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        c.running = false;
                        Finish(c);
                        return;
                    }
                    continue;
                }
                if (c.stopRequested)
                {
                    c.running = false;
                    Kill(c);
                    return;
                }
                var current = top.Current;
                if (current is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.resumeFrame = Time.frameCount + 1;
                if (current is WaitForSeconds wait) c.resumeTime = Time.time + wait.seconds;
                else if (current is Coroutine other && !other.done)
                {
                    c.waitFor = other;
                    other.waiters.Add(c);
                }
                else if (current is AsyncOperation op && !op.isDone) c.waitOp = op;
                c.running = false;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            s_All.Remove(c);
            foreach (var waiter in c.waiters.ToList())
            {
                if (waiter.done || waiter.running || waiter.waitFor != c) continue;
                waiter.waitFor = null;
                Step(waiter);
            }
        }

        /// <summary>A stopped coroutine ends without resuming the ones that wait on it, as in Unity; its finally blocks run.</summary>
        static void Kill(Coroutine c)
        {
            c.done = true;
            s_All.Remove(c);
            while (c.stack.Count > 0)
            {
                try { (c.stack.Pop() as IDisposable)?.Dispose(); }
                catch (Exception e) { Host.LogException(e); }
            }
        }
    }
}
