using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// A clip made of keys, kept in the order of their times.
    /// </summary>
    public abstract class FrameClip<TFrame, TData> : TimelineClip where TFrame : KeyFrame<TData>
    {
        [SerializeField]
        private List<TFrame> _keys = new List<TFrame>();

        public IReadOnlyList<TFrame> Keys => _keys;

        public int KeyCount => _keys.Count;

        /// <summary>
        /// Adds the key under this clip, after any keys at the same time.
        /// </summary>
        public void AddKey(TFrame key)
        {
            key.transform.SetParent(transform);
            _keys.Add(key);
            SortKeys();
        }

        /// <summary>
        /// Orders the keys by time, after a key's time has changed.
        /// </summary>
        public void SortKeys()
        {
            var sorted = _keys.OrderBy(k => k.NormalizedTime).ToList();
            _keys.Clear();
            _keys.AddRange(sorted);
        }

        public void Remove(TFrame key)
        {
            if (_keys.Remove(key))
            {
                key.transform.SetParent(null);
            }
        }
    }
}
