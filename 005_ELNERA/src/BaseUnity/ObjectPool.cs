/*
 * Recycles poolable objects instead of creating and destroying them. Awake prefills _initialSize
 * inactive instances parented under the pool. Spawn takes the most recently returned one, or
 * creates a new one when none are left, then places it, activates it at the scene root and tells
 * it which pool owns it. Dispose reverses this, deactivating and reparenting the object before
 * putting it back for reuse.
 */
using ELNERA.Core;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace ELNERA.BaseUnity
{
    public abstract class ObjectPool : MonoBehaviour, IObjectPool
    {
        [SerializeField, FormerlySerializedAs("InitialSize")]
        private int _initialSize = 10;

        private Transform _transform;
        private readonly List<IPoolableObject> _availableObjects = new List<IPoolableObject>();

        /// <summary>
        /// Caches the component's transform after first access.
        /// </summary>
        private Transform Transform
        {
            get
            {
                if (_transform == null)
                {
                    _transform = transform;
                }
                return _transform;
            }
        }

        public abstract Type ObjectType { get; }

        private void Init()
        {
            for (int i = 0; i < _initialSize; i++)
            {
                _availableObjects.Add(InstantiateObj());
            }
        }

        protected virtual void Awake()
        {
            Init();
        }

        public IPoolableObject Spawn(Vector3 pos, Quaternion rot) => Internal_Spawn(pos, rot);
        public IPoolableObject Spawn() => Internal_Spawn(Vector3.zero, Quaternion.identity);
        /// <summary>
        /// With the default size of 10 and no returns, the eleventh spawn creates a fresh instance
        /// on demand.
        /// </summary>
        IPoolableObject Internal_Spawn(Vector3 pos, Quaternion rot)
        {
            IPoolableObject obj;

            if (_availableObjects.IsNullOrEmpty())
            {
                obj = InstantiateObj();
            }
            else
            {
                int index = _availableObjects.Count - 1;
                obj = _availableObjects[index];
                _availableObjects.RemoveAt(index);
            }

            obj.Transform.SetPositionAndRotation(pos, rot);
            EnableObj(obj, true);
            // Pool is set before OnSpawned so the object can already reach its owner in that
            // callback.
            obj.Pool = this;
            obj.OnSpawned();

            OnSpawn(obj);

            return obj;
        }

        protected virtual void OnSpawn(IPoolableObject obj)
        {

        }

        public void Dispose(IPoolableObject obj)
        {
            obj.OnDispose();
            EnableObj(obj, false);
            _availableObjects.Add(obj);
        }

        protected abstract IPoolableObject CreateInstance();

        IPoolableObject InstantiateObj()
        {
            IPoolableObject obj = CreateInstance();
            EnableObj(obj, false);
            return obj;
        }

        /// <summary>
        /// Active objects are unparented; inactive ones are kept under the pool's transform.
        /// </summary>
        void EnableObj(IPoolableObject obj, bool enable)
        {
            obj.SetActive(enable);
            obj.Transform.SetParent(enable ? null : Transform);
        }
    }
}
