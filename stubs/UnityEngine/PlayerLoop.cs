// Stand-in for the Unity engine's player loop: the game clock, Start/Update, Invoke and coroutines.
// The host (examples/Player, the tests) advances it with Step or Run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the game clock, the registered behaviours, pending Invokes, coroutines and queued
    /// destroys in static state. Step advances all of it one frame at a time, and Reset clears it.
    /// </summary>
    public static class PlayerLoop
    {
        class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public Action action;
            public float time;
            public long order;
        }

        static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
        static readonly List<Invocation> sInvokes = new List<Invocation>();
        static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
        static readonly List<Object> sToDestroy = new List<Object>();
        static long sOrder;

        public static int frameCount { get; private set; }

        internal static void Register(MonoBehaviour mb) { if (!sBehaviours.Contains(mb)) sBehaviours.Add(mb); }

        internal static void Unregister(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                sBehaviours.Remove(mb);
                sInvokes.RemoveAll(i => i.target == mb);
                foreach (Coroutine co in sCoroutines) if (co.mOwner == mb) co.mDone = true;
            }
        }

        internal static void Schedule(float delay, Action action)
        {
            sInvokes.Add(new Invocation { action = action, time = Time.time + delay, order = sOrder++ });
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float delay)
        {
            sInvokes.Add(new Invocation { target = target, method = method, time = Time.time + Math.Max(0f, delay), order = sOrder++ });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            sInvokes.RemoveAll(i => ReferenceEquals(i.target, target) && (method == null || i.method == method));
        }

        internal static void AddCoroutine(Coroutine c) { sCoroutines.Add(c); }

        // As in Unity, Destroy takes effect at the end of the frame.
        internal static void DestroyAtEndOfFrame(Object obj) { if (!sToDestroy.Contains(obj)) sToDestroy.Add(obj); }

        static void DestroyPending()
        {
            while (sToDestroy.Count > 0)
            {
                Object obj = sToDestroy[0];
                sToDestroy.RemoveAt(0);
                if (Object.IsAlive(obj)) obj.DestroyNow();
            }
        }

        internal static void StopCoroutinesOf(GameObject go)
        {
            foreach (Coroutine c in sCoroutines)
                if (ReferenceEquals(c.mOwner.gameObject, go)) c.mDone = true;
        }

        // Runs a coroutine until its next wait.
        internal static void StepCoroutine(Coroutine c)
        {
            while (!c.mDone)
            {
                if (c.mWaitUntil != null)
                {
                    if (!c.mWaitUntil()) return;
                    c.mWaitUntil = null;
                }
                if (c.mStack.Count == 0) { c.mDone = true; return; }
                IEnumerator top = c.mStack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    c.mDone = true;
                    Debug.LogException(e);
                    return;
                }
                if (c.mDone) return;
                if (!more) { c.mStack.Pop(); continue; }
                object y = top.Current;
                if (y == null) { float t = Time.time; int f = frameCount; c.mWaitUntil = () => frameCount > f; return; }
                if (y is WaitForSeconds w) { float until = Time.time + w.mSeconds; c.mWaitUntil = () => Time.time >= until; return; }
                if (y is WWW www) { c.mWaitUntil = () => www.isDone; continue; }
                if (y is Coroutine other) { c.mWaitUntil = () => other.mDone; continue; }
                if (y is IEnumerator nested) { c.mStack.Push(nested); continue; }
                int frame = frameCount;
                c.mWaitUntil = () => frameCount > frame;
                return;
            }
        }

        // One frame: Start for new behaviours, Update for active ones, then due Invokes and coroutines.
        public static void Step(float deltaTime)
        {
            frameCount++;
            Time.Advance(deltaTime);
            foreach (MonoBehaviour mb in sBehaviours.ToArray())
            {
                if (mb.mDestroyed || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
                if (!mb.mStarted)
                {
                    mb.mStarted = true;
                    mb.SendLifecycle("Start");
                }
            }
            foreach (MonoBehaviour mb in sBehaviours.ToArray())
            {
                if (mb.mDestroyed || !mb.enabled || !mb.gameObject.activeInHierarchy || !mb.mStarted) continue;
                mb.SendLifecycle("Update");
            }
            RunDueInvokes();
            foreach (Coroutine c in sCoroutines.ToArray()) StepCoroutine(c);
            sCoroutines.RemoveAll(c => c.mDone);
            DestroyPending();
            Input.EndFrame();
        }

        static void RunDueInvokes()
        {
            while (true)
            {
                Invocation next = null;
                foreach (Invocation i in sInvokes)
                    if (i.time <= Time.time && (next == null || i.time < next.time || (i.time == next.time && i.order < next.order))) next = i;
                if (next == null) return;
                sInvokes.Remove(next);
                if (next.action != null) { next.action(); continue; }
                if (!Object.IsAlive(next.target)) continue;
                MethodInfo m = Component.FindMethod(next.target.GetType(), next.method, 0);
                if (m == null) { Debug.LogWarning("Trying to Invoke method: " + next.target.GetType().Name + "." + next.method + " couldn't be called."); continue; }
                try
                {
                    object r = m.Invoke(next.target, null);
                    if (r is IEnumerator e) next.target.StartCoroutine(e);
                }
                catch (TargetInvocationException ex)
                {
                    // Unlike Unity, which logs an exception from an invoked method and carries on,
                    // this rethrows the inner exception out of Step. The rest of that frame's
                    // Invokes, its coroutines and its pending destroys are then skipped.
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                }
            }
        }

        // Runs frames of the given length until the game clock has moved on by the given seconds.
        public static void Run(float seconds, float frame = 1f / 30f)
        {
            float end = Time.time + seconds;
            int frames = 0;
            while (Time.time + frame * 0.5f < end)
            {
                // A little real time each game second, for the work the game hands to other threads.
                if (frames++ % 5 == 0) System.Threading.Thread.Sleep(1);
                Step(frame);
            }
        }

        // Forgets every object and pending call: a fresh engine, as after a restart of the app.
        public static void Reset()
        {
            foreach (GameObject root in GameObject.sRoots.ToArray()) Object.DestroyImmediate(root);
            GameObject.sRoots.Clear();
            sToDestroy.Clear();
            sBehaviours.Clear();
            sInvokes.Clear();
            sCoroutines.Clear();
            Application.sQuitRequested = false;
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        /// <summary>
        /// This gives the game clock here, so it stands still between Steps. In Unity it is real
        /// time since startup.
        /// </summary>
        public static float realtimeSinceStartup { get { return time; } }

        internal static void Advance(float dt)
        {
            deltaTime = dt;
            time += dt;
        }
    }
}
