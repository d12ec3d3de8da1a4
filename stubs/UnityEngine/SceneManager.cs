// Stand-in for UnityEngine.SceneManagement: scenes are built by builders that the host registers
// by name and build index; loading one (at the start of the next frame, as Unity does) destroys the
// objects of the scenes it replaces, runs the builder and raises sceneLoaded/sceneUnloaded.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public partial struct Scene : IEquatable<Scene>
    {
        internal const int DontDestroyOnLoadHandle = -1;
        private readonly int _handle;
        internal Scene(int handle) { _handle = handle; }

        public int handle => _handle;
        public string name => SceneManager.Info(_handle)?.Name ?? (_handle == DontDestroyOnLoadHandle ? "DontDestroyOnLoad" : null);
        public int buildIndex => SceneManager.Info(_handle)?.BuildIndex ?? -1;
        /// <summary>
        /// Gives the bare scene name, whereas Unity's path is the scene's asset path ending in
        /// .unity.
        /// </summary>
        public string path => name;
        public bool isLoaded => SceneManager.Info(_handle)?.Loaded ?? _handle == DontDestroyOnLoadHandle;
        public int rootCount => GetRootGameObjects().Length;
        public bool IsValid() { return _handle != 0; }
        public GameObject[] GetRootGameObjects() { var h = _handle; return GameObject.All.Where(g => g && g.transform.parent == null && g.SceneHandle == h).ToArray(); }
        public void GetRootGameObjects(List<GameObject> roots) { roots.Clear(); roots.AddRange(GetRootGameObjects()); }

        public static bool operator ==(Scene a, Scene b) => a._handle == b._handle;
        public static bool operator !=(Scene a, Scene b) => a._handle != b._handle;
        public bool Equals(Scene other) => _handle == other._handle;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => _handle;
    }

    public static partial class SceneManager
    {
        internal sealed class SceneInfo
        {
            public int Handle;
            public string Name;
            public int BuildIndex;
            public bool Loaded;
        }

        private sealed class PendingLoad
        {
            public int BuildIndex;
            public LoadSceneMode Mode;
            public AsyncOperation Operation;
        }

        private static readonly List<(string name, Action build)> Builders = new List<(string, Action)>();
        private static readonly List<SceneInfo> Loaded = new List<SceneInfo>();
        private static readonly List<PendingLoad> Pending = new List<PendingLoad>();
        private static int _nextHandle = 1;
        private static int _active;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static int sceneCount => Loaded.Count(s => s.Loaded);
        public static int sceneCountInBuildSettings => Builders.Count;

        internal static int ActiveHandle
        {
            get
            {
                if (_active == 0)
                {
                    var first = new SceneInfo { Handle = _nextHandle++, Name = "Untitled", BuildIndex = -1, Loaded = true };
                    Loaded.Add(first);
                    _active = first.Handle;
                }

                return _active;
            }
        }

        internal static SceneInfo Info(int handle) { return Loaded.FirstOrDefault(s => s.Handle == handle); }

        /// <summary>The host's part: registers the builder of the scene with this build index and name.</summary>
        public static void RegisterScene(int buildIndex, string name, Action build)
        {
            while (Builders.Count <= buildIndex) Builders.Add((null, null));
            Builders[buildIndex] = (name, build);
        }

        internal static void ResetScenes()
        {
            Loaded.Clear();
            Pending.Clear();
            _active = 0;
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
        }

        public static Scene GetActiveScene() { return new Scene(ActiveHandle); }
        /// <summary>
        /// Always returns true and raises activeSceneChanged, even for an unloaded or invalid
        /// scene, where Unity returns false.
        /// </summary>
        public static bool SetActiveScene(Scene scene) { var old = GetActiveScene(); _active = scene.handle; activeSceneChanged?.Invoke(old, scene); return true; }
        public static Scene GetSceneAt(int index) { return new Scene(Loaded.Where(s => s.Loaded).ElementAt(index).Handle); }
        public static Scene GetSceneByName(string name) { return new Scene(Loaded.FirstOrDefault(s => s.Loaded && s.Name == name)?.Handle ?? 0); }
        public static Scene GetSceneByBuildIndex(int index) { return new Scene(Loaded.FirstOrDefault(s => s.Loaded && s.BuildIndex == index)?.Handle ?? 0); }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { Queue(sceneBuildIndex, mode); }
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { Queue(IndexOf(sceneName), mode); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { return Queue(sceneBuildIndex, mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { return Queue(IndexOf(sceneName), mode); }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // Unloads at once and returns a finished operation; under Unity the unload completes
            // in a later frame.
            Unload(Info(scene.handle));
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) { return UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex)); }
        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }

        private static int IndexOf(string name)
        {
            var index = Builders.FindIndex(b => b.name == name || b.name != null && name.EndsWith("/" + b.name));
            // Throws here, whereas Unity logs this error and loads nothing.
            if (index < 0) throw new ArgumentException($"Scene '{name}' couldn't be loaded because it has not been added to the build settings.");
            return index;
        }

        private static AsyncOperation Queue(int buildIndex, LoadSceneMode mode)
        {
            // Throws here too, where Unity only logs the error.
            if (buildIndex < 0 || buildIndex >= Builders.Count || Builders[buildIndex].build == null)
                throw new ArgumentException($"Scene with build index {buildIndex} couldn't be loaded because it has not been added to the build settings.");
            var op = new AsyncOperation();
            Pending.Add(new PendingLoad { BuildIndex = buildIndex, Mode = mode, Operation = op });
            return op;
        }

        internal static void ProcessPendingLoads()
        {
            foreach (var load in Pending.ToList())
            {
                if (!load.Operation.allowSceneActivation)
                {
                    load.Operation.progress = 0.9f;
                    continue;
                }

                Pending.Remove(load);
                if (load.Mode == LoadSceneMode.Single)
                    foreach (var old in Loaded.Where(s => s.Loaded).ToList()) Unload(old);

                var info = new SceneInfo { Handle = _nextHandle++, Name = Builders[load.BuildIndex].name, BuildIndex = load.BuildIndex, Loaded = true };
                Loaded.Add(info);
                var previous = _active;
                if (load.Mode == LoadSceneMode.Single || _active == 0) _active = info.Handle;
                var building = _active;
                _active = info.Handle;
                Time.LevelLoadTime = Time.time;
                Builders[load.BuildIndex].build();
                _active = building;
                if (previous != _active) activeSceneChanged?.Invoke(new Scene(previous), new Scene(_active));
                sceneLoaded?.Invoke(new Scene(info.Handle), load.Mode);
                load.Operation.Complete();
            }
        }

        private static void Unload(SceneInfo info)
        {
            if (info == null || !info.Loaded) return;
            foreach (var root in new Scene(info.Handle).GetRootGameObjects()) root.DestroyNow();
            info.Loaded = false;
            if (_active == info.Handle) _active = Loaded.FirstOrDefault(s => s.Loaded)?.Handle ?? 0;
            sceneUnloaded?.Invoke(new Scene(info.Handle));
        }
    }
}
