/*
 * Adapts UniTasks to Unity coroutines so REST calls can run as coroutines, routing RestException
 * failures to a caller callback and logging every other exception to the Unity console.
 */
using System;
using System.Collections;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace ELNERA.XRPlatform
{
    public static class UniTaskRestExtensions
    {
        public static IEnumerator ToRestRoutine(
            this UniTask task,
            Action<RestException> onException)
        {
            // Other exception types are logged and not passed to onException, so that callback
            // sees only REST errors.
            return task.ToCoroutine(ex =>
            {
                if (ex is RestException restException)
                {
                    onException(restException);
                }
                else
                {
                    Debug.LogException(ex);
                }
            });
        }

        public static IEnumerator ToRestRoutine<T>(
            this UniTask<T> task,
            Action<T> onComplete,
            Action<RestException> onException)
        {
            // onComplete receives the task's result only on success; failures are split the same
            // way as in the non-generic overload.
            return task.ToCoroutine(
                onComplete,
                ex =>
                {
                    if (ex is RestException restException)
                    {
                        onException(restException);
                    }
                    else
                    {
                        Debug.LogException(ex);
                    }
                });
        }
    }
}
