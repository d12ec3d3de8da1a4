/*
 * Cancellation contract: a flag, a notification event and a Cancel request.
 */
using System;

namespace ELNERA.XRPlatform {
    public interface ICancelableOperation {
        event Action OnCancellationRequested;
        bool CancellationRequested { get; }
        
        void Cancel();
    }
}
