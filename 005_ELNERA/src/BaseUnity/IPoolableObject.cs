using UnityEngine;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// An object a pool can park, hand out and take back; it remembers the pool that spawned it.
    /// </summary>
    public interface IPoolableObject
    {
        IObjectPool Pool { get; set; }
        Transform Transform { get; }
        void SetActive(bool active);
        void OnSpawned();
        void OnDispose();
    }
}
