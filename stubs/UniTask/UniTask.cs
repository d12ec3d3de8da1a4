// Stand-in for Cysharp UniTask: an awaitable over System.Threading.Tasks.Task. On the main thread an
// await resumes through the stand-in engine's SynchronizationContext, i.e. on the player loop.
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Cysharp.Threading.Tasks
{
    [AsyncMethodBuilder(typeof(CompilerServices.AsyncUniTaskMethodBuilder))]
    public readonly partial struct UniTask
    {
        private readonly Task _task;

        public UniTask(Task task) { _task = task; }

        public static readonly UniTask CompletedTask = default;

        public Task AsTask() { return _task ?? Task.CompletedTask; }

        /// <summary>
        /// Awaiting the same UniTask again gives the Task's result again, where a real UniTask may
        /// be awaited only once.
        /// </summary>
        public Awaiter GetAwaiter() { return new Awaiter(AsTask()); }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly TaskAwaiter _awaiter;

            public Awaiter(Task task) { _awaiter = task.GetAwaiter(); }

            public bool IsCompleted => _awaiter.IsCompleted;
            public void GetResult() { _awaiter.GetResult(); }
            /// <summary>
            /// TaskAwaiter resumes through the awaiting thread's SynchronizationContext, where a
            /// real UniTask resumes on whichever thread completes it.
            /// </summary>
            public void OnCompleted(Action continuation) { _awaiter.OnCompleted(continuation); }
            public void UnsafeOnCompleted(Action continuation) { _awaiter.UnsafeOnCompleted(continuation); }
        }
    }

    [AsyncMethodBuilder(typeof(CompilerServices.AsyncUniTaskMethodBuilder<>))]
    public readonly partial struct UniTask<T>
    {
        private readonly Task<T> _task;

        public UniTask(Task<T> task) { _task = task; }

        /// <summary>A task already completed with the value.</summary>
        public UniTask(T result) { _task = Task.FromResult(result); }

        public Task<T> AsTask() { return _task ?? Task.FromResult(default(T)); }

        public UniTask AsUniTask() { return new UniTask(AsTask()); }

        public static implicit operator UniTask(UniTask<T> task) { return task.AsUniTask(); }

        public Awaiter GetAwaiter() { return new Awaiter(AsTask()); }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly TaskAwaiter<T> _awaiter;

            public Awaiter(Task<T> task) { _awaiter = task.GetAwaiter(); }

            public bool IsCompleted => _awaiter.IsCompleted;
            public T GetResult() { return _awaiter.GetResult(); }
            public void OnCompleted(Action continuation) { _awaiter.OnCompleted(continuation); }
            public void UnsafeOnCompleted(Action continuation) { _awaiter.UnsafeOnCompleted(continuation); }
        }
    }

    /// <summary>The return type of fire-and-forget async methods: their exceptions are logged.</summary>
    [AsyncMethodBuilder(typeof(CompilerServices.AsyncUniTaskVoidMethodBuilder))]
    public readonly partial struct UniTaskVoid
    {
        public void Forget() { }
    }
}
