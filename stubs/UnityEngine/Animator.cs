// Stand-in for UnityEngine.Animator: no animation is played; the parameters set are kept, by the
// hash of their name, and read back.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Animator : Behaviour
    {
        private readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
        private readonly Dictionary<int, int> _ints = new Dictionary<int, int>();
        private readonly Dictionary<int, bool> _bools = new Dictionary<int, bool>();

        /// <summary>A fixed hash of the name (FNV-1a), the same in every run.</summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                var hash = (int)2166136261;
                foreach (var c in name ?? string.Empty) hash = (hash ^ c) * 16777619;
                return hash;
            }
        }

        /// <summary>
        /// Any id is accepted: setting one stores it, and an unknown id reads 0 or false without a
        /// warning, whereas Unity warns about parameters its controller does not define.
        /// </summary>
        public float GetFloat(int id) => _floats.TryGetValue(id, out var v) ? v : 0f;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public void SetFloat(int id, float value) => _floats[id] = value;
        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public int GetInteger(int id) => _ints.TryGetValue(id, out var v) ? v : 0;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public void SetInteger(int id, int value) => _ints[id] = value;
        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
        public bool GetBool(int id) => _bools.TryGetValue(id, out var v) && v;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public void SetBool(int id, bool value) => _bools[id] = value;
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
    }
}
