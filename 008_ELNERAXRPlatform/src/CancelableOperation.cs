/*
 * Base for cancelable project file operations, holding a settable progress value and a
 * cancellation flag.
 */
using System;
using Cysharp.Threading.Tasks;

namespace ELNERA.XRPlatform
{

    public abstract class CancelableOperation : IXRProjectFileOperation, ICancelableOperation
    {

        public event Action OnCancellationRequested;

        public float Progress { get; set; }

        public bool CancellationRequested { get; set; }

        public void Cancel()
        {
            // The flag is set before the event fires, so handlers already see it as true.
            CancellationRequested = true;
            OnCancellationRequested?.Invoke();
        }
    }
}
