// Stand-in for UniTask's awaiter of a coroutine (IEnumerator): it is stepped once a frame on the
// main loop, nested enumerators first, until it ends.
using System.Collections;
using System.Collections.Generic;

namespace Cysharp.Threading.Tasks
{
    public static partial class UnityAsyncExtensions
    {
        public static UniTask.Awaiter GetAwaiter(this IEnumerator enumerator)
        {
            var stack = new Stack<IEnumerator>();
            stack.Push(enumerator);
            bool Done()
            {
                while (stack.Count > 0)
                {
                    var top = stack.Peek();
                    if (!top.MoveNext()) { stack.Pop(); continue; }
                    if (top.Current is IEnumerator nested) { stack.Push(nested); continue; }
                    return false;
                }
                return true;
            }
            return (Done() ? UniTask.CompletedTask : MainLoop.WaitFor(Done, default)).GetAwaiter();
        }
    }
}
