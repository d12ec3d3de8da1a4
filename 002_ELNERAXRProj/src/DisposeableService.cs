using System;
using System.Collections.Generic;
using UnityEngine;

namespace ELNERA.XRProj
{
    /// <summary>
    /// A component that disposes the objects registered with it when it is destroyed (with its scene).
    /// </summary>
    public class DisposeableService : MonoBehaviour, IDisposeableService
    {
        private readonly List<IDisposable> _disposables = new List<IDisposable>();

        void IDisposeableService.OnDestroy(IDisposable disposable)
        {
            _disposables.Add(disposable);
        }

        private void OnDestroy()
        {
            foreach (var disposable in _disposables)
            {
                disposable.Dispose();
            }

            _disposables.Clear();
        }
    }
}
