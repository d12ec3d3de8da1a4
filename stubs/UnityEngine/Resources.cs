// Stand-in for UnityEngine.Resources: loads files shipped under any Resources/ folder beside the
// code (copied to the output): text as TextAsset, ScriptableObjects from JSON, and any other asset
// type for which a loader is registered (images, audio).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public partial class Resources
    {
        private static Dictionary<string, List<string>> _index;
        private static readonly Dictionary<(string, Type), Object> Cache = new Dictionary<(string, Type), Object>();

        /// <summary>Loaders for asset types other than TextAsset and ScriptableObject, by type: file path to asset.</summary>
        public static readonly Dictionary<Type, Func<string, Object>> Loaders = new Dictionary<Type, Func<string, Object>>();

        private static readonly string[] TextExtensions = { ".txt", ".csv", ".json", ".bytes", ".xml", ".html", ".htm", ".yaml", ".md" };

        private static Dictionary<string, List<string>> Index
        {
            get
            {
                if (_index != null) return _index;
                _index = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
                foreach (var file in Directory.EnumerateFiles(AppContext.BaseDirectory, "*", SearchOption.AllDirectories))
                {
                    var rel = Path.GetRelativePath(AppContext.BaseDirectory, file).Replace('\\', '/');
                    var at = rel.StartsWith("Resources/") ? 0 : rel.LastIndexOf("/Resources/", StringComparison.Ordinal) + 1;
                    if (at == 0 && !rel.StartsWith("Resources/")) continue;
                    var key = rel.Substring(at + "Resources/".Length);
                    key = key.Substring(0, key.Length - Path.GetExtension(key).Length);
                    if (!_index.TryGetValue(key, out var list)) _index[key] = list = new List<string>();
                    list.Add(file);
                }

                return _index;
            }
        }

        internal static void ClearCache() { Cache.Clear(); }

        internal static string PathOf(Object asset)
        {
            return asset == null ? null : Cache.FirstOrDefault(p => p.Value == asset).Key.Item1;
        }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type type)
        {
            if (Cache.TryGetValue((path, type), out var cached) && cached) return cached;
            if (TryLoadPrefab(path, type, out var prefab)) return prefab;
            if (!Index.TryGetValue(path, out var files)) return null;
            foreach (var file in files)
            {
                var asset = LoadFile(file, type);
                if (asset == null) continue;
                asset.name = Path.GetFileName(path);
                StandInEngine.Assets.Add(asset);
                Cache[(path, type)] = asset;
                // As under Unity, OnEnable runs once the asset is loaded; a Load of the same path from
                // inside it gets this asset.
                if (asset is ScriptableObject so) so.RunEnable();
                return asset;
            }

            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }

        public static Object[] LoadAll(string path, Type type)
        {
            var prefix = path.Length == 0 ? "" : path.TrimEnd('/') + "/";
            return Index.Keys.Where(k => k.Equals(path, StringComparison.OrdinalIgnoreCase) || k.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                        .Select(k => Load(k, type)).Where(a => a != null).ToArray();
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // Unity's LoadAsync finishes over later frames, with isDone false at first; this stub
            // loads synchronously and returns a request that is already complete.
            var request = new ResourceRequest { asset = Load(path, type) };
            request.Complete();
            return request;
        }

        /// <summary>
        /// Unity unloads the asset's data from memory; this stub does nothing, and the cached asset
        /// stays in use.
        /// </summary>
        public static void UnloadAsset(Object asset) { }
        /// <summary>
        /// Unity frees assets that nothing references any more; this stub frees nothing and returns
        /// an operation that is already complete.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }

        private static Object LoadFile(string file, Type type)
        {
            var ext = Path.GetExtension(file).ToLowerInvariant();
            // Unity stores ScriptableObject .asset files as YAML; this stub reads both .json and
            // .asset files as JSON through JsonUtility.
            if (typeof(ScriptableObject).IsAssignableFrom(type) && (ext == ".json" || ext == ".asset"))
                return ScriptableObject.FromJson(File.ReadAllText(file), type);
            if (type.IsAssignableFrom(typeof(TextAsset)) && TextExtensions.Contains(ext))
                return new TextAsset(File.ReadAllBytes(file));
            foreach (var loader in Loaders)
                if (type.IsAssignableFrom(loader.Key) || loader.Key.IsAssignableFrom(type) && type != typeof(Object))
                {
                    var asset = loader.Value(file);
                    if (asset != null && type.IsInstanceOfType(asset)) return asset;
                }

            return null;
        }
    }

    public partial class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public partial class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            StandInEngine.Assets.Add(so);
            so.RunEnable();
            return so;
        }

        internal static ScriptableObject FromJson(string json, Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            JsonUtility.FromJsonOverwrite(json, so);
            return so;
        }

        internal void RunEnable()
        {
            InvokeMessage("Awake");
            InvokeMessage("OnEnable");
        }

        internal override void DestroyNow()
        {
            if (Destroyed) return;
            InvokeMessage("OnDisable");
            InvokeMessage("OnDestroy");
            Destroyed = true;
        }

        private void InvokeMessage(string message)
        {
            for (var t = GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
            {
                var m = t.GetMethod(message, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m == null) continue;
                try
                {
                    m.Invoke(this, null);
                }
                catch (System.Reflection.TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e, this);
                }

                return;
            }
        }
    }

    public partial class TextAsset : Object
    {
        private readonly byte[] _bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { _bytes = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { _bytes = bytes; }

        public string text
        {
            get
            {
                var s = System.Text.Encoding.UTF8.GetString(_bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        public byte[] bytes => _bytes;
        public long dataSize => _bytes.Length;
        public override string ToString() { return text; }
    }
}
