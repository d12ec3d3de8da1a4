using System.Collections.Generic;
using Cysharp.Threading.Tasks;

namespace ELNERA.BaseVR
{
    /// <summary>
    /// A block of code that can be run as a task or fire and forget.
    /// </summary>
    /// <returns></returns>
    public delegate UniTask AsyncTask();
    public delegate UniTask AsyncTask<in T>(T value);
    
    /// <summary>
    /// Async event which can be added to and removed from, and invoke it to call the tasks.
    /// </summary>
    public class AsyncEvent
    {
        /// <summary>
        /// Listeners run one after another in insertion order, each awaited before the next starts.
        /// </summary>
        private readonly List<AsyncTask> _tasks = new List<AsyncTask>();

        /// <summary>
        /// Adds a function to the event that will be executed when this event is invoked.
        /// </summary>
        /// <param name="task"></param>
        public void AddListener(AsyncTask task)
        {
            _tasks.Add(task);
        }

        /// <summary>
        /// Removes a function from the event.
        /// </summary>
        /// <param name="task"></param>
        public void RemoveListener(AsyncTask task)
        {
            _tasks.Remove(task);
        }

        /// <summary>
        /// Executes all of functions that are registered in this event.
        /// </summary>
        public async UniTask Invoke()
        {
            // Listeners are copied before the loop, so adding or removing one while Invoke is
            // awaiting does not affect this run.
            foreach (var task in _tasks.ToArray())
            {
                await task();
            }
        }
    }

    /// <summary>
    /// Same sequential awaited behaviour as AsyncEvent, passing one value to every listener.
    /// </summary>
    public class AsyncEvent<T>
    {
        private readonly List<AsyncTask<T>> _tasks = new List<AsyncTask<T>>();

        /// <summary>
        /// Adds a function to the event that will be executed when this event is invoked.
        /// </summary>
        /// <param name="task"></param>
        public void AddListener(AsyncTask<T> task)
        {
            _tasks.Add(task);
        }

        /// <summary>
        /// Removes a function from the event.
        /// </summary>
        /// <param name="task"></param>
        public void RemoveListener(AsyncTask<T> task)
        {
            _tasks.Remove(task);
        }

        /// <summary>
        /// Executes all of functions that are registered in this event.
        /// </summary>
        public async UniTask Invoke(T value)
        {
            foreach (var task in _tasks.ToArray())
            {
                await task(value);
            }
        }
    }
}
