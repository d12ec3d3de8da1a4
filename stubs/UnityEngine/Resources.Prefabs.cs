// Stand-in for prefabs under Resources/: Unity's prefab files cannot be read, so the host registers
// a builder for each prefab path (as it does for scenes). The first Load builds the prefab, an
// inactive object kept as an asset until the world is reset, and gives it or one of its components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Resources
    {
        private static readonly Dictionary<string, Func<GameObject>> PrefabBuilders = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The host's part: the builder of the prefab at this Resources path.</summary>
        public static void RegisterPrefab(string path, Func<GameObject> build)
        {
            PrefabBuilders[path] = build;
        }

        private static bool TryLoadPrefab(string path, Type type, out Object asset)
        {
            asset = null;
            if (!PrefabBuilders.TryGetValue(path, out var build)) return false;
            if (!Cache.TryGetValue((path, typeof(GameObject)), out var root) || !root)
            {
                var prefab = build();
                prefab.SetActive(false);
                prefab.name = System.IO.Path.GetFileName(path);
                Cache[(path, typeof(GameObject))] = root = prefab;
            }

            var gameObject = (GameObject) root;
            asset = type.IsAssignableFrom(typeof(GameObject)) ? gameObject : gameObject.GetComponent(type);
            if (asset != null) Cache[(path, type)] = asset;
            return asset != null;
        }
    }
}
