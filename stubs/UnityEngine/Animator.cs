// Stand-in for UnityEngine.Animator: keeps the parameters set on it (no state machine, nothing animates).
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Animator : Behaviour
    {
        private readonly Dictionary<int, bool> _bools = new Dictionary<int, bool>();

        // Unity hashes parameter names to ids; any stable hash of the name serves here.
        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name ?? "")
                    hash = (hash ^ c) * 16777619;
                return hash;
            }
        }

        public void SetBool(int id, bool value) => _bools[id] = value;

        public bool GetBool(int id) => _bools.TryGetValue(id, out var value) && value;
    }
}
