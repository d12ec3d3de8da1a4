using System;
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Hands out pooled scene helpers (popups, arrow gizmos) and takes them back.
    /// </summary>
    public interface IXRPoolService
    {
        T Spawn<T>() where T : Component, IPoolableObject;
        void DisposeObject(IPoolableObject obj);
        void DisposeWhen(IPoolableObject obj, Func<bool> condition);
    }
}
