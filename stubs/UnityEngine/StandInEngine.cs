// Stand-in for Unity's player loop: runs frames (Time, Start/Update/LateUpdate/FixedUpdate,
// coroutines, Invoke, delayed Destroy, scene loads), and a SynchronizationContext that runs awaited
// continuations on the main loop. The host and the tests drive it; Reset clears the world.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public static class StandInEngine
    {
        private sealed class MainThreadContext : SynchronizationContext
        {
            public readonly ConcurrentQueue<(SendOrPostCallback, object)> Queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) { Queue.Enqueue((d, state)); }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread.ManagedThreadId == MainThreadId) d(state);
                else
                {
                    using (var done = new ManualResetEventSlim())
                    {
                        Post(s => { d(s); done.Set(); }, state);
                        done.Wait();
                    }
                }
            }

            public override SynchronizationContext CreateCopy() { return this; }
        }

        private sealed class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Time;
            public float Repeat;
        }

        private static MainThreadContext _context = new MainThreadContext();

        /// <summary>The main loop's SynchronizationContext (a new one after each Reset).</summary>
        internal static SynchronizationContext MainContext => _context;
        private static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> Invokes = new List<InvokeEntry>();
        private static readonly List<(Object obj, float time)> PendingDestroy = new List<(Object, float)>();
        internal static readonly List<Object> Assets = new List<Object>();
        internal static readonly List<Action> EndOfFrameActions = new List<Action>();

        public static int MainThreadId { get; private set; } = Thread.CurrentThread.ManagedThreadId;

        /// <summary>Simulated length of one frame in seconds.</summary>
        public static float FrameDuration { get; set; } = 1f / 60f;

        public static bool QuitRequested { get; internal set; }

        /// <summary>Makes the calling thread the main thread and installs the main-loop SynchronizationContext.</summary>
        public static void UseCurrentThread()
        {
            MainThreadId = Thread.CurrentThread.ManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(_context);
        }

        /// <summary>Destroys every object, asset and pending task of the stand-in world and starts time at zero.</summary>
        public static void Reset()
        {
            foreach (var go in GameObject.All.ToArray()) if (go != null && go.transform.parent == null) go.DestroyNow();
            foreach (var asset in Assets.ToArray()) asset.DestroyNow();
            GameObject.All.Clear();
            Assets.Clear();
            Behaviours.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            PendingDestroy.Clear();
            EndOfFrameActions.Clear();
            _context = new MainThreadContext();
            UseCurrentThread();
            Time.ResetClock();
            QuitRequested = false;
            Resources.ClearCache();
            Photon.Pun.PhotonNetwork.ResetLocalRoom();
            agora_gaming_rtc.IRtcEngine.Destroy();
            PlayerPrefs.Reload();
            StandInInput.Reset();
            SceneManagement.SceneManager.ResetScenes();
            Physics.ResetTriggers();
            GUIUtility.systemCopyBuffer = "";
            SFB.StandaloneFileBrowser.ClearAnswers();
            Battlehub.RTCommon.IOC.Reset();
            DG.Tweening.DOTween.ResetStandIn();
        }

        /// <summary>Runs frames until Application.Quit is called or maxFrames have run; returns the frames run.</summary>
        public static int Run(int maxFrames)
        {
            var frames = 0;
            while (!QuitRequested && frames < maxFrames)
            {
                Step();
                frames++;
            }

            return frames;
        }

        /// <summary>Runs frames until the condition holds or maxFrames have run; returns whether it holds.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 600)
        {
            for (var i = 0; i < maxFrames && !condition(); i++) Step();
            return condition();
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            if (SynchronizationContext.Current != _context) UseCurrentThread();
            // Each frame adds the fixed FrameDuration to the clock, so with the default of 1/60 s,
            // sixty steps make one simulated second. Unity measures real elapsed time, so its
            // deltaTime varies from frame to frame.
            Time.Advance(FrameDuration);
            SceneManagement.SceneManager.ProcessPendingLoads();
            RunPosted();

            var scripts = Runnable();
            // FixedUpdate runs exactly once per frame here, and before Start, so a behaviour's
            // first FixedUpdate comes before its Start. Unity runs FixedUpdate zero or more times
            // per frame, according to the fixed time step, and calls Start before any FixedUpdate.
            foreach (var b in scripts) if (Alive(b)) Call(b, "FixedUpdate");
            Physics.SimulateTriggers();
            foreach (var b in scripts)
            {
                if (!Alive(b) || b.Started) continue;
                b.Started = true;
                // As under Unity, a Start that returns an IEnumerator runs as a coroutine.
                if (LifecycleMethods.Invoke(b, "Start") is IEnumerator routine) StartCoroutine(b, routine, "Start");
            }

            foreach (var b in scripts) if (Alive(b)) Call(b, "Update");
            ResumeCoroutines(false);
            RunInvokes();
            RunPosted();
            foreach (var b in scripts) if (Alive(b)) Call(b, "LateUpdate");
            ResumeCoroutines(true);
            foreach (var action in EndOfFrameActions.ToArray()) action();
            EndOfFrameActions.Clear();
            RunDestroys();
            RunPosted();
        }

        private static bool Alive(MonoBehaviour b) { return b != null && b.isActiveAndEnabled; }

        private static List<MonoBehaviour> Runnable()
        {
            return Behaviours.Where(Alive).OrderBy(b => LifecycleMethods.ExecutionOrder(b.GetType())).ToList();
        }

        private static void Call(Component c, string message) { LifecycleMethods.Invoke(c, message); }

        private static void RunPosted()
        {
            var count = _context.Queue.Count;
            for (var i = 0; i < count && _context.Queue.TryDequeue(out var item); i++)
            {
                try
                {
                    item.Item1(item.Item2);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal static void Awaken(List<Component> components)
        {
            foreach (var c in components.OrderBy(c => LifecycleMethods.ExecutionOrder(c.GetType())).ToList())
            {
                if (c.Destroyed || c.gameObject == null || !c.gameObject.activeInHierarchy) continue;
                if (!c.Awoken)
                {
                    c.Awoken = true;
                    if (c is MonoBehaviour mb)
                    {
                        Behaviours.Add(mb);
                        Call(c, "Awake");
                    }
                }
                else if (!(c is MonoBehaviour)) continue;

                if (c is Behaviour b && b.enabled && !c.Destroyed && c.gameObject.activeInHierarchy) Call(c, "OnEnable");
            }
        }

        internal static void OnHierarchyActiveChanged(GameObject go, bool active)
        {
            var list = new List<Component>();
            CollectActive(go, list, active);
            if (active)
            {
                Awaken(list);
                return;
            }

            foreach (var c in list)
            {
                if (c is MonoBehaviour mb && mb.Awoken && mb.enabled)
                {
                    StopCoroutines(mb, r => true);
                    Call(mb, "OnDisable");
                }
            }
        }

        private static void CollectActive(GameObject go, List<Component> list, bool active)
        {
            if (active && !go.activeInHierarchy) return;
            if (!active && !go.activeSelf && list.Count > 0) return;
            list.AddRange(go.Components.Where(c => !c.Destroyed));
            foreach (var child in go.transform.Children.ToArray()) CollectActive(child.gameObject, list, active);
        }

        internal static void OnEnabledChanged(Behaviour b, bool enabled) { Call(b, enabled ? "OnEnable" : "OnDisable"); }

        internal static void NotifyParentChanged(Transform t)
        {
            foreach (var c in t.gameObject?.Components.OfType<MonoBehaviour>().Where(c => c.Awoken).ToArray() ?? new MonoBehaviour[0])
                Call(c, "OnTransformParentChanged");
        }

        internal static void DestroyComponent(Component c, bool wasActive)
        {
            if (c.Destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (mb.Awoken && mb.enabled && wasActive) Call(mb, "OnDisable");
                if (mb.Awoken) Call(mb, "OnDestroy");
                StopCoroutines(mb, r => true);
                CancelInvoke(mb, null);
                Behaviours.Remove(mb);
            }

            c.Destroyed = true;
            c.gameObject.Components.Remove(c);
        }

        internal static void ScheduleDestroy(Object obj, float delay) { PendingDestroy.Add((obj, Time.time + delay)); }

        private static void RunDestroys()
        {
            foreach (var entry in PendingDestroy.Where(e => e.time <= Time.time).ToList())
            {
                PendingDestroy.Remove(entry);
                if (entry.obj) entry.obj.DestroyNow();
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine { Owner = owner, Routine = routine, MethodName = methodName };
            Coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var co in Coroutines.Where(c => c.Owner == (object)owner && match(c)).ToList()) co.Stopped = true;
        }

        private static void Advance(Coroutine co)
        {
            try
            {
                if (co.Stopped || !co.Routine.MoveNext())
                {
                    Finish(co);
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e, co.Owner);
                Finish(co);
                return;
            }

            var current = co.Routine.Current;
            co.LastFrame = Time.frameCount;
            co.Waiting = current;
            co.ResumeAt = current is WaitForSeconds w ? Time.time + w.Seconds : 0f;
            if (current is IEnumerator nested) co.Waiting = StartCoroutine(co.Owner, nested, null);
        }

        private static void Finish(Coroutine co)
        {
            co.Done = true;
            Coroutines.Remove(co);
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var co in Coroutines.ToList())
            {
                if (co.Stopped || co.Owner == null) { Finish(co); continue; }
                if (!Ready(co, endOfFrame)) continue;
                Advance(co);
            }
        }

        private static bool Ready(Coroutine co, bool endOfFrame)
        {
            switch (co.Waiting)
            {
                case WaitForEndOfFrame _: return endOfFrame;
                case WaitForSeconds _: return !endOfFrame && Time.time >= co.ResumeAt;
                case CustomYieldInstruction custom: return !endOfFrame && !custom.keepWaiting;
                case Coroutine nested: return !endOfFrame && nested.Done;
                case AsyncOperation op: return !endOfFrame && op.isDone;
                default: return !endOfFrame && co.LastFrame < Time.frameCount;
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            Invokes.Add(new InvokeEntry { Owner = owner, Method = method, Time = Time.time + delay, Repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method) { Invokes.RemoveAll(i => i.Owner == (object)owner && (method == null || i.Method == method)); }
        internal static bool IsInvoking(MonoBehaviour owner, string method) { return Invokes.Any(i => i.Owner == (object)owner && (method == null || i.Method == method)); }

        private static void RunInvokes()
        {
            foreach (var entry in Invokes.ToList())
            {
                if (entry.Owner == null) { Invokes.Remove(entry); continue; }
                if (entry.Time > Time.time) continue;
                if (entry.Repeat >= 0f) entry.Time += Mathf.Max(entry.Repeat, FrameDuration);
                else Invokes.Remove(entry);
                Call(entry.Owner, entry.Method);
            }
        }

        internal static void Quit()
        {
            QuitRequested = true;
            foreach (var b in Behaviours.ToList()) if (b != null) Call(b, "OnApplicationQuit");
        }
    }
}
