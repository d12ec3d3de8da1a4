using System;
using System.Collections;
using System.Linq;
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Spawns from the object pools placed under it, the one whose object type is asked for.
    /// The last one awake is the one reached through Instance.
    /// </summary>
    public class XRPoolService : MonoBehaviour, IXRPoolService
    {
        public static XRPoolService Instance { get; private set; }

        private ObjectPool[] _pools;

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>
        /// Throws when no pool under the service holds objects of type T.
        /// </summary>
        public T Spawn<T>() where T : Component, IPoolableObject
        {
            _pools ??= GetComponentsInChildren<ObjectPool>(true);
            var pool = _pools.FirstOrDefault(p => p.ObjectType == typeof(T));
            if (pool == null)
            {
                throw new InvalidOperationException($"No pool for {typeof(T).Name}");
            }

            return (T)pool.Spawn();
        }

        public void DisposeObject(IPoolableObject obj)
        {
            obj.Pool.Dispose(obj);
        }

        /// <summary>
        /// Gives the object back to its pool on the first frame the condition holds.
        /// </summary>
        public void DisposeWhen(IPoolableObject obj, Func<bool> condition)
        {
            StartCoroutine(DisposeWhenRoutine(obj, condition));
        }

        private IEnumerator DisposeWhenRoutine(IPoolableObject obj, Func<bool> condition)
        {
            while (!condition())
            {
                yield return null;
            }

            DisposeObject(obj);
        }
    }
}
