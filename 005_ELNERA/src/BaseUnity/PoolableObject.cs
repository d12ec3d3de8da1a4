/*
 * Base component for pooled objects: it keeps a reference to its pool, caches its Transform, and
 * hands itself back to that pool on Dispose.
 */
using UnityEngine;

namespace ELNERA.BaseUnity
{
    public class PoolableObject : MonoBehaviour, IPoolableObject
    {
        public IObjectPool Pool { get; set; }

        private Transform _transform;
        public Transform Transform
        {
            get
            {
                // Looks up the Transform on first access and returns the cached reference after
                // that.
                if (_transform.IsRefNull())
                    _transform = GetComponent<Transform>();
                return _transform;
            }
        }

        public virtual void OnSpawned() { }
        public virtual void OnDispose() { }

        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }
        
        public virtual void Dispose()
        {
            // Pool must be assigned before this is called, because the call goes through it.
            Pool.Dispose(this);
        }
    }
}
