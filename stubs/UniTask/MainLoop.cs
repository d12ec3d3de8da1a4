// Stand-in for UniTask's PlayerLoopHelper: waits (Delay, DelayFrame, WaitUntil…) are checked on the
// stand-in engine's main loop, by re-posting a check to its SynchronizationContext until it holds.
using System;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    internal static class MainLoop
    {
        internal static bool IsMainThread => Thread.CurrentThread.ManagedThreadId == StandInEngine.MainThreadId;

        /// <summary>The engine's main-loop context, also for calls from other threads.</summary>
        internal static SynchronizationContext Context =>
            IsMainThread && SynchronizationContext.Current != null ? SynchronizationContext.Current : StandInEngine.MainContext;

        /// <summary>
        /// Completes once <paramref name="done"/> holds, checking once per frame on the main loop (the
        /// first check in the frame after the call); cancels with the token.
        /// </summary>
        internal static UniTask WaitFor(Func<bool> done, CancellationToken token)
        {
            var source = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var context = Context;
            var lastFrame = Time.frameCount;

            void Check(object _)
            {
                if (token.IsCancellationRequested)
                {
                    source.TrySetCanceled(token);
                    return;
                }

                if (Time.frameCount != lastFrame)
                {
                    lastFrame = Time.frameCount;
                    try
                    {
                        if (done())
                        {
                            source.TrySetResult(true);
                            return;
                        }
                    }
                    catch (Exception e)
                    {
                        source.TrySetException(e);
                        return;
                    }
                }

                context.Post(Check, null);
            }

            context.Post(Check, null);
            return new UniTask(source.Task);
        }
    }
}
