using System;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Disposes what is handed to it when the editor scene goes away.
    /// </summary>
    public interface IDisposeableService
    {
        void OnDestroy(IDisposable disposable);
    }
}
