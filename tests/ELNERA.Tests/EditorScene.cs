using System.Linq;
using ELNERA.XRPlatform;
using ELNERA.XRProj;
using ELNERA.XRProjBase;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace ELNERA.Tests
{
    /// <summary>
    /// The editor as the Lobby scene holds it, behind the licence: the License scene's application,
    /// then the host's Lobby scene loaded directly, as after an activation, with the editor's
    /// objects, views and installers (host/EditorCanvas.cs) in its scene context.
    /// </summary>
    public abstract class EditorSceneTest : LicenseSceneTest
    {
        /// <summary>
        /// Runs frames until the condition holds, then a few more, so that the continuations the
        /// editor posted on the way (a save's, a load's) finish as they do in the next frames under
        /// Unity: xunit waits for a test's pending async void methods, and nothing steps the engine
        /// once the test has returned.
        /// </summary>
        protected new static bool Pump(System.Func<bool> condition, double seconds = 15)
        {
            var held = LicenseSceneTest.Pump(condition, seconds);
            for (var i = 0; i < 10; i++) StandInEngine.Step();
            return held;
        }

        protected SceneContext Context { get; private set; }
        protected DiContainer Container => Context.Container;
        /// <summary>The animations view's own container (its GameObjectContext: the timeline's services).</summary>
        protected DiContainer Timeline => View<AnimationsView>().GetComponent<GameObjectContext>().Container;

        protected EditorSceneManager SceneManager => Container.Resolve<EditorSceneManager>();
        protected EditorProjectManager ProjectManager => Container.Resolve<EditorProjectManager>();
        protected IUndoManager Undo => Container.Resolve<IUndoManager>();
        protected ISelectionManager Selection => Container.Resolve<ISelectionManager>();
        protected XRScene ActiveScene => SceneManager.ActiveScene;

        protected T View<T>() where T : EditorView => Container.Resolve<T>();

        /// <summary>Loads the host's Lobby scene (with the editor) and runs its first frames.</summary>
        protected void OpenEditor()
        {
            StartScene();
            UnityEngine.SceneManagement.SceneManager.LoadScene((int)XRAppScene.Lobby);
            StandInEngine.Step();
            StandInEngine.Step();
            Context = Object.FindObjectOfType<SceneContext>();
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
