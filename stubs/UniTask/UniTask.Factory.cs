// Stand-in for UniTask's static factories: Delay and DelayFrame follow the stand-in engine's Time
// (so stepping frames advances them), WaitUntil/WaitWhile poll once a frame, Run uses the thread
// pool, SwitchTo… move the continuation between the pool and the main loop.
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public readonly partial struct UniTask
    {
        public static UniTask Delay(int millisecondsDelay, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            return Delay(TimeSpan.FromMilliseconds(millisecondsDelay), ignoreTimeScale, delayTiming, cancellationToken);
        }

        public static UniTask Delay(TimeSpan delayTimeSpan, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            Func<float> clock = ignoreTimeScale ? () => Time.unscaledTime : () => Time.time;
            var end = clock() + (float)delayTimeSpan.TotalSeconds;
            return MainLoop.WaitFor(() => clock() >= end, cancellationToken);
        }

        public static UniTask DelayFrame(int delayFrameCount, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            var end = Time.frameCount + delayFrameCount;
            return MainLoop.WaitFor(() => Time.frameCount >= end, cancellationToken);
        }

        public static UniTask WaitUntil(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            return MainLoop.WaitFor(predicate, cancellationToken);
        }

        public static UniTask WaitWhile(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            return MainLoop.WaitFor(() => !predicate(), cancellationToken);
        }

        public static UniTask Run(Action action, bool configureAwait = true, CancellationToken cancellationToken = default)
        {
            // configureAwait is ignored here, while UniTask's Run with it set returns to the main
            // thread after the action.
            return new UniTask(Task.Run(action, cancellationToken));
        }

        public static UniTask<T> Run<T>(Func<T> func, bool configureAwait = true, CancellationToken cancellationToken = default)
        {
            return new UniTask<T>(Task.Run(func, cancellationToken));
        }

        public static UniTask WhenAll(params UniTask[] tasks)
        {
            return new UniTask(Task.WhenAll(tasks.Select(t => t.AsTask())));
        }

        public static SwitchToMainThreadAwaitable SwitchToMainThread(CancellationToken cancellationToken = default)
        {
            // The token is ignored here, whereas UniTask's awaiter throws
            // OperationCanceledException on resuming after cancellation.
            return new SwitchToMainThreadAwaitable(MainLoop.Context);
        }

        public static SwitchToThreadPoolAwaitable SwitchToThreadPool() { return default; }

        public static SwitchToThreadPoolAwaitable SwitchToTaskPool() { return default; }
    }

    public readonly struct SwitchToMainThreadAwaitable
    {
        private readonly SynchronizationContext _context;

        public SwitchToMainThreadAwaitable(SynchronizationContext context) { _context = context; }

        public Awaiter GetAwaiter() { return new Awaiter(_context); }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly SynchronizationContext _context;

            public Awaiter(SynchronizationContext context) { _context = context; }

            public bool IsCompleted => MainLoop.IsMainThread;
            public void GetResult() { }
            public void OnCompleted(Action continuation) { _context.Post(_ => continuation(), null); }
            public void UnsafeOnCompleted(Action continuation) { OnCompleted(continuation); }
        }
    }

    public readonly struct SwitchToThreadPoolAwaitable
    {
        public Awaiter GetAwaiter() { return default; }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            public bool IsCompleted => false;
            public void GetResult() { }
            public void OnCompleted(Action continuation) { ThreadPool.QueueUserWorkItem(_ => continuation()); }
            public void UnsafeOnCompleted(Action continuation) { ThreadPool.UnsafeQueueUserWorkItem(_ => continuation(), null); }
        }
    }
}
