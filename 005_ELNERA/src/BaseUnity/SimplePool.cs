/*
 * Pools components by concrete type through a single hidden manager object created on first use.
 * Spawn pops the last parked component of the requested type, or builds a new GameObject with that
 * component, activates it, then sets the caller's parent and name. Dispose parks it inactive under
 * the manager for later reuse.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace ELNERA.BaseUnity
{
    public class SimplePool : MonoBehaviour
    {
        private readonly Dictionary<Type, List<Component>> _pools = new Dictionary<Type, List<Component>>();
        static SimplePool _instance;
        static SimplePool Instance
        {
            get
            {
                // Unity's null check also treats a destroyed manager as null, so a new one is
                // created.
                if (_instance == null)
                {
                    _instance = new GameObject("SimplePool").AddComponent<SimplePool>();
                }
                return _instance;
            }
        }
        public static TComponent Spawn<TComponent>(string name = "", Transform parent = null) where TComponent : Component => (TComponent)Spawn(typeof(TComponent), name, parent);
        public static Component Spawn(Type type, string name = "", Transform parent = null)
        {
            var target = Instance.InternalSpawn(type);
            target.transform.SetParent(parent);
            // The default name is empty, so callers that omit it get an unnamed object.
            target.name = name;
            return target;
        }
        public static void Dispose(Component comp) => Instance.InternalDispose(comp);

        List<Component> FindPool(Type type)
        {
            if (!_pools.ContainsKey(type))
            {
                _pools.Add(type, new List<Component>());
            }
            return _pools[type];
        }
        Component InternalSpawn(Type type)
        {
            Component target;
            var pool = FindPool(type);
            if (pool.Count > 0)
            {
                int lastOne = pool.Count - 1;
                target = pool[lastOne];
                pool.RemoveAt(lastOne);
            }
            else
            {
                target = new GameObject(type.Name).AddComponent(type);
            }
            target.gameObject.SetActive(true);
            return target;
        }
        void InternalDispose(Component target)
        {
            // Keyed by the runtime type, which matches the key Spawn used because InternalSpawn
            // adds exactly that type.
            var pool = FindPool(target.GetType());
            target.transform.parent = this.transform;
            target.gameObject.SetActive(false);
            pool.Add(target);
        }
    }
}
