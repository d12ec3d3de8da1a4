// Stand-in for UniTask's extension methods: Forget (logs a fault, ignores cancellation) and
// ToCoroutine (an IEnumerator that waits frame by frame for the task, then reports result or error).
using System;
using System.Collections;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public static partial class UniTaskCoroutineExtensions
    {
        internal static void Report(Exception exception)
        {
            if (!(exception is OperationCanceledException)) Debug.LogException(exception);
        }

        private static void Observe(Task task)
        {
            if (task.IsCompleted)
            {
                if (task.IsFaulted) Report(task.Exception.InnerException);
                return;
            }
            task.GetAwaiter().OnCompleted(() => Observe(task));
        }

        public static void Forget(this UniTask task) { Observe(task.AsTask()); }

        public static void Forget<T>(this UniTask<T> task) { Observe(task.AsTask()); }

        public static IEnumerator ToCoroutine(this UniTask task, Action<Exception> exceptionHandler = null)
        {
            var inner = task.AsTask();
            while (!inner.IsCompleted) yield return null;
            Finish(inner, exceptionHandler);
        }

        public static IEnumerator ToCoroutine<T>(this UniTask<T> task, Action<T> resultHandler = null, Action<Exception> exceptionHandler = null)
        {
            var inner = task.AsTask();
            while (!inner.IsCompleted) yield return null;
            if (Finish(inner, exceptionHandler)) resultHandler?.Invoke(inner.Result);
        }

        private static bool Finish(Task task, Action<Exception> exceptionHandler)
        {
            if (task.Status == TaskStatus.RanToCompletion) return true;
            var exception = task.IsCanceled ? new OperationCanceledException() : task.Exception.InnerException;
            if (exceptionHandler == null) ExceptionDispatchInfo.Capture(exception).Throw();
            exceptionHandler(exception);
            return false;
        }
    }
}
