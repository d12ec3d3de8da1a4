// Stand-in for ExitGames.Client.Photon.Hashtable: a dictionary whose indexer gives null for a
// missing key, as Photon's does.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public partial class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { return TryGetValue(key, out var value) ? value : null; }
            set { base[key] = value; }
        }

        /// <summary>Copies the entries of another table in; a null value removes the key.</summary>
        internal void Merge(Hashtable other)
        {
            if (other == null) return;
            foreach (var pair in other)
            {
                if (pair.Value == null) Remove(pair.Key);
                else base[pair.Key] = pair.Value;
            }
        }
    }
}
