using System;
using System.Threading;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Runs actions on the main thread from worker threads, through the main thread's
    /// SynchronizationContext (taken when Instance is read on the main thread).
    /// </summary>
    public class ThreadHelper
    {
        private static ThreadHelper _instance;

        private readonly SynchronizationContext _context;
        private readonly int _threadId;

        private ThreadHelper(SynchronizationContext context)
        {
            _context = context;
            _threadId = Thread.CurrentThread.ManagedThreadId;
        }

        public static ThreadHelper Instance
        {
            get
            {
                var current = SynchronizationContext.Current;
                if (_instance == null || current != null && current != _instance._context && !Thread.CurrentThread.IsThreadPoolThread)
                {
                    _instance = new ThreadHelper(current);
                }

                return _instance;
            }
        }

        /// <summary>
        /// Runs the action now on the main thread, else queues it there.
        /// </summary>
        public void ExecuteInMainThread(Action action)
        {
            if (_context == null || Thread.CurrentThread.ManagedThreadId == _threadId)
            {
                action();
            }
            else
            {
                _context.Post(_ => action(), null);
            }
        }
    }
}
