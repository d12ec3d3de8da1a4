using System;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// A pool that hands out objects and takes them back.
    /// </summary>
    public interface IObjectPool
    {
        Type ObjectType { get; }
        IPoolableObject Spawn();
        void Dispose(IPoolableObject obj);
    }
}
