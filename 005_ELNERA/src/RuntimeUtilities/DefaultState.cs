/*
 * Keeps a dictionary of stored default objects keyed by id, so subclasses can register a default
 * with AddState and later copy its properties back onto a live object through RestoreState and
 * their own CopyProperties.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ELNERA.RuntimeUtilities
{
    public abstract class DefaultState<K, T> where T : UnityEngine.Object
    {
        private Dictionary<K, T> _defaults = new Dictionary<K, T>();

        protected abstract void CopyProperties(T objDefault, T obj);

        protected void AddState(K id, T obj)
        {
            _defaults.Add(id, obj);
        }

        public void RemoveState(K id)
        {
            _defaults.Remove(id);
        }

        public Dictionary<K, T>.ValueCollection GetValues()
        {
            return _defaults.Values;
        }

        protected T GetState(K id) => _defaults[id];

        protected void RestoreState(K id, T obj)
        {
            CopyProperties(_defaults[id], obj);
        }
    }
}
