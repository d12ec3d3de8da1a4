// Stand-in for UniTask's Unity awaiters: `await` on an AsyncOperation (scene loads, asset and web
// requests) resumes once it is done, checked each frame on the main loop.
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public static partial class UnityAsyncExtensions
    {
        public static UniTask.Awaiter GetAwaiter(this AsyncOperation asyncOperation)
        {
            return (asyncOperation.isDone ? UniTask.CompletedTask : MainLoop.WaitFor(() => asyncOperation.isDone, default)).GetAwaiter();
        }
    }
}
