using System.Linq;
using ELNERA.BaseVR;
using ELNERA.Host;
using ELNERA.XRPlatform;
using ELNERA.XRProj;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using ELNERA.XRSerializer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;
using Object = UnityEngine.Object;

namespace ELNERA.Tests
{
    /// <summary>
    /// The editor as the Lobby scene holds it, behind the licence: the License scene's application
    /// (with the presentation loader's and the connection's installers in its project context, as
    /// in the application's prefab), then the Lobby scene loaded directly, as after an activation,
    /// with the editor's canvas and installers (host/EditorCanvas.cs) in its scene context.
    /// </summary>
    public abstract class EditorSceneTest : LicenseSceneTest
    {
        protected SceneContext Context { get; private set; }
        protected DiContainer Container => Context.Container;

        protected EditorSceneManager SceneManager => Container.Resolve<EditorSceneManager>();
        protected EditorProjectManager ProjectManager => Container.Resolve<EditorProjectManager>();
        protected IUndoManager Undo => Container.Resolve<IUndoManager>();
        protected ISelectionManager Selection => Container.Resolve<ISelectionManager>();
        protected XRScene ActiveScene => SceneManager.ActiveScene;

        protected T View<T>() where T : EditorView => Container.Resolve<T>();

        /// <summary>Loads the Lobby scene with the editor and runs its first frame.</summary>
        protected void OpenEditor()
        {
            Application.logMessageReceived += (c, st, t) => { if (t == LogType.Error || t == LogType.Exception) System.IO.File.AppendAllText("/tmp/gamma_log_" + System.Environment.ProcessId + ".txt", c + "\n" + st + "\n----\n"); };
            StartScene();
            var app = new GameObject("ApplicationInstallers");
            app.SetActive(false);
            var loader = app.AddComponent<PresentationLoaderInstaller>();
            // The prefabs outlive the License scene, as assets do.
            var libraryPrefab = Prefab<LibraryManager>("LibraryManager");
            libraryPrefab.Objects = new LibraryObject[] { Library<CutPlane>(typeof(PlanesClipArea)), Hotspot() };
            SetField(loader, "_presentationPrefab", Prefab<PresentationLoader>("PresentationLoader"));
            SetField(loader, "_libManagerPrefab", libraryPrefab);
            var container = ProjectContext.Instance.Container;
            foreach (var installer in new MonoInstaller[] { loader, app.AddComponent<ConnectionInstaller>() })
            {
                container.Inject(installer);
                installer.InstallBindings();
            }
            // The bindings made at the start (NonLazy) are made here, where they are added.
            container.Resolve<LibraryManager>();
            container.Resolve<IObjectProcessorService>();

            UnityEngine.SceneManagement.SceneManager.RegisterScene((int)XRAppScene.Lobby, "Lobby", BuildLobby);
            UnityEngine.SceneManagement.SceneManager.LoadScene((int)XRAppScene.Lobby);
            StandInEngine.Step();
            StandInEngine.Step();
        }

        private Transform _prefabs;

        /// <summary>A prefab asset: kept under a switched-off root, apart from every scene.</summary>
        private T Prefab<T>(string name, params System.Type[] extra) where T : Component
        {
            if (_prefabs == null)
            {
                _prefabs = new GameObject("[Prefabs]").transform;
                _prefabs.gameObject.SetActive(false);
                Object.DontDestroyOnLoad(_prefabs.gameObject);
            }

            var go = new GameObject(name);
            go.transform.SetParent(_prefabs, false);
            foreach (var type in extra) go.AddComponent(type);
            return go.AddComponent<T>();
        }

        /// <summary>A library object's prefab, as the library holds them: switched off, with its serialization.</summary>
        private T Library<T>(params System.Type[] extra) where T : LibraryObject
        {
            var obj = Prefab<T>(typeof(T).Name, extra.Append(typeof(UnityPrefabSerialization)).ToArray());
            obj.gameObject.SetActive(false);
            return obj;
        }

        private static GameObject Marker(string name, Transform parent)
        {
            var marker = new GameObject(name, typeof(MeshFilter), typeof(MeshRenderer));
            marker.transform.SetParent(parent, false);
            marker.GetComponent<MeshRenderer>().material = new Material((Shader)null);
            return marker;
        }

        /// <summary>The hotspot's pose is a teleport point with its markers.</summary>
        private Hotspot Hotspot()
        {
            var hotspot = Library<Hotspot>();
            var point = new GameObject("TeleportPoint");
            point.transform.SetParent(hotspot.transform, false);
            var teleport = point.AddComponent<TeleportPoint>();
            SetField(teleport, "_arrowPointer", Marker("Arrow", teleport.transform));
            SetField(teleport, "_groundMarker", Marker("Ground", teleport.transform));
            return hotspot;
        }

        /// <summary>The scene context wakes first and injects the scene's other objects before they wake.</summary>
        private void BuildLobby()
        {
            var context = new GameObject("SceneContext");
            context.SetActive(false);
            Context = context.AddComponent<SceneContext>();
            var root = new GameObject("Lobby");
            root.SetActive(false);
            Context.Installers = EditorCanvas.Build(root.transform);
            context.SetActive(true);
            root.SetActive(true);
        }

        /// <summary>A new empty project opened in the editor, as the scene library's "new" does.</summary>
        protected XRScene CreateProject(string name = "Plant")
        {
            var library = Container.Resolve<XREditorProjectLibrary>();
            ProjectManager.CreateEmpty(library.CreateEmpty(name));
            StandInEngine.Step();
            return ActiveScene;
        }

        /// <summary>Adds an object to the open scene through the editor, under parent (the scene by default).</summary>
        protected T AddObject<T>(string name, Transform parent = null) where T : XRNode
        {
            var node = XRNode.New<T>(name);
            node.transform.SetParent(parent != null ? parent : ActiveScene.transform, false);
            SceneManager.AddObject(node);
            return node;
        }

        protected static void Select(ISelectionManager selection, params Transform[] items)
        {
            selection.Modify(() =>
            {
                selection.Clear();
                selection.Add(items.AsEnumerable());
            });
        }
    }
}
