/*
 * Specializes ObjectPool for one MonoBehaviour prefab: instances are cloned under the pool's
 * transform, Spawn returns them already cast to T, and each spawn raises OnObjectSpawned. The
 * early execution order lets its Awake prefill run before default-ordered scripts.
 */
using System;
using UnityEngine;

namespace ELNERA.BaseUnity
{
    [DefaultExecutionOrder(-500)]
    public class GenericPool<T> : ObjectPool where T : MonoBehaviour, IPoolableObject
    {
        [SerializeField]
        private T _prefab;

        public override Type ObjectType => typeof(T);

        public event Action<T> OnObjectSpawned;

        new public T Spawn() => (T)base.Spawn();
        new public T Spawn(Vector3 pos, Quaternion rot) => (T)base.Spawn(pos, rot);
        protected override IPoolableObject CreateInstance() => Instantiate(_prefab, transform);
        protected override void OnSpawn(IPoolableObject obj)
        {
            base.OnSpawn(obj);
            OnSpawn((T)obj);
        }
        protected virtual void OnSpawn(T obj) => OnObjectSpawned?.Invoke(obj);
    }
}
