/*
 * Tests the editor's services on their own, without the Lobby scene. The constructor builds a
 * small Zenject container with the event system, a HotkeyManager on its own GameObject and an
 * UndoManager injected from that container. The hotkey tests, the undo tests and the selection
 * test therefore share one undo stack and one event system. Keys are simulated with StandInInput
 * and frames are stepped with StandInEngine. Other tests build an XRScene, a DragAndDropService
 * with its icon, a LibraryTagCollection, the FileBrowser wrapper fed with queued answers, and a
 * SelectionManager tied to the same undo manager, then check what each one stores or reports.
 */
using System.Collections.Generic;
using System.Linq;
using ELNERA.XRPlatform;
using ELNERA.XRProj;
using ELNERA.XRProj.Events;
using ELNERA.XRProjBase;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace ELNERA.Tests
{
    /// <summary>
    /// The desktop editor: undo and redo through the hotkeys, command groups and the undo history;
    /// the selection and its undo;
    /// objects added to a scene filed under the folders of their type; scene objects dragged onto
    /// drop areas; the media library's tags kept in their file; the file dialogs' remembered folders.
    /// </summary>
    public class EditorTests : StandInTest
    {
        /// <summary>
        /// A fresh container for each test, since xunit builds a new instance of the class for
        /// every test.
        /// </summary>
        private readonly DiContainer _container = new DiContainer();
        private readonly UndoManager _undo;
        private readonly HotkeyManager _hotkeys;

        public EditorTests()
        {
            // The player's start: the JSON settings are set before the first scene.
            RuntimeInitializeOnLoadMethodAttribute.InvokeAll(RuntimeInitializeLoadType.BeforeSceneLoad);
            // The bindings of EditorSceneInstaller that the undo history rests on.
            _container.Bind<IEventSystem>().To<XREventSystem>().AsSingle();
            // NonLazy creates the manager's GameObject under "[SINGLETONS]" while the container is
            // being set up; AsSingle makes the Resolve below return that same instance.
            _container.BindInterfacesAndSelfTo<HotkeyManager>().FromNewComponentOnNewGameObject()
                .UnderTransformGroup("[SINGLETONS]").AsSingle().NonLazy();
            _hotkeys = _container.Resolve<HotkeyManager>();
            // The manager is created through the StandInTest helper and injected from this
            // container, so its injected members, such as the event system and the hotkeys, are
            // the ones bound above.
            _undo = Create<UndoManager>("Undo", u => _container.Inject(u));
            // This binding comes after the manager is created: FromComponentsInHierarchy finds the
            // existing UndoManager component rather than making another, so a SelectionManager
            // injected later gets _undo.
            _container.Bind<IUndoManager>().To<UndoManager>().FromComponentsInHierarchy().AsSingle();
        }

        public override void Dispose()
        {
            // Clears the JSON default settings that the BeforeSceneLoad initialisers set, so they
            // do not carry into other tests.
            Newtonsoft.Json.JsonConvert.DefaultSettings = null;
            base.Dispose();
        }

        /// <summary>
        /// The modifier goes down before the key, and one frame is stepped while both are held.
        /// They are released in reverse order, and a second frame lets the release be seen before
        /// the next press. With KeyCode.None only the key is pressed.
        /// </summary>
        private static void Press(KeyCode key, KeyCode modifier = KeyCode.None)
        {
            StandInInput.SetKey(modifier, true);
            StandInInput.SetKey(key, true);
            StandInEngine.Step();
            StandInInput.SetKey(key, false);
            StandInInput.SetKey(modifier, false);
            StandInEngine.Step();
        }

        [Fact]
        public void CtrlZUndoesACommandAndCtrlYRedoesIt()
        {
            var value = 0;
            // execute: true runs the do action at once, so value is already 1 before any hotkey is
            // pressed.
            _undo.AddCommand(() => value = 1, () => value = 0, execute: true);
            Assert.Equal(1, value);

            Press(KeyCode.Z, KeyCode.LeftControl);
            Assert.Equal(0, value);
            Press(KeyCode.Y, KeyCode.LeftControl);
            Assert.Equal(1, value);
            // The undo command is registered under the id "Undo" with Ctrl+Z as its input.
            Assert.Contains(_hotkeys.Commands, c => c.Id == "Undo" && c.Input.ToString() == "Ctrl+Z");
        }

        [Fact]
        public void ZWithoutCtrlDoesNothing()
        {
            var value = 0;
            _undo.AddCommand(() => value = 1, () => value = 0, execute: true);

            // Shift is not a substitute for Ctrl, so the command stays done.
            Press(KeyCode.Z, KeyCode.LeftShift);

            Assert.Equal(1, value);
        }

        [Fact]
        public void AViewsHotkeyWorksOnlyWhileItsViewHasFocus()
        {
            var renamed = 0;
            // This command is scoped to the "Hierarchy" view. The first F2 comes before any view
            // has been clicked and does nothing. The second follows a click on Hierarchy and
            // renames. The third follows a click on Viewport and does nothing, so the count is 1.
            _hotkeys.RegisterCommand("Rename", "Hierarchy", false, () => renamed++, KeyCode.F2);
            var events = _container.Resolve<IEventSystem>();

            Press(KeyCode.F2);
            events.Invoke(new EditorViewClicked("Hierarchy"));
            Press(KeyCode.F2);
            events.Invoke(new EditorViewClicked("Viewport"));
            Press(KeyCode.F2);

            Assert.Equal(1, renamed);
        }

        [Fact]
        public void AGroupIsUndoneInOneStepInReverseOrder()
        {
            var log = "";
            using (_undo.BeginGroupScope())
            {
                // Trace: adding a, then b in a nested group, then c runs "abc". The first undo
                // removes c ("-c"). The second undoes the whole outer group, nested group
                // included, in reverse order ("-b-a"), which leaves the stack empty.
                _undo.AddCommand(() => log += "a", () => log += "-a", true);
                using (_undo.BeginGroupScope())
                {
                    _undo.AddCommand(() => log += "b", () => log += "-b", true);
                }
            }
            _undo.AddCommand(() => log += "c", () => log += "-c", true);

            _undo.TryUndo();
            _undo.TryUndo();

            Assert.Equal("abc-c-b-a", log);
            Assert.Empty(_undo.UndoStack);
        }

        [Fact]
        public void ANewCommandDropsTheRedoHistoryAndUnloadingTheProjectDisposesAll()
        {
            var disposed = 0;
            // Commands with null do and undo actions and only a dispose callback, so the test can
            // count disposals. Of the two callbacks, only one has run once the redo history is
            // dropped and the stack is cleared.
            _undo.AddCommand(new ActionCommand(null, null, () => disposed++));
            _undo.AddCommand(new ActionCommand(null, null, () => disposed++));
            _undo.TryUndo();
            Assert.Single(_undo.RedoStack);

            _undo.AddCommand(() => { }, () => { });
            Assert.Empty(_undo.RedoStack);

            // Unloading the project, even with null arguments, empties the undo stack.
            _container.Resolve<IEventSystem>().Invoke(new ProjectUnloadedEvent(null, null));
            Assert.Empty(_undo.UndoStack);
            Assert.Equal(1, disposed);
        }

        [Fact]
        public void AGroupedOrAppendedEditAfterAnUndoDropsTheRedoHistory()
        {
            var log = "";
            // Trace: "ab", then undo b ("-b"). Appending c runs "c" and merges it into step a,
            // with no redo left, so the TryRedo does nothing. Undo then reverses the merged step
            // ("-c-a"). The grouped d runs "d", and it too leaves nothing to redo.
            _undo.AddCommand(() => log += "a", () => log += "-a", true);
            _undo.AddCommand(() => log += "b", () => log += "-b", true);
            _undo.TryUndo();
            _undo.AppendCommand(() => log += "c", () => log += "-c", true);
            _undo.TryRedo();
            _undo.TryUndo();
            using (_undo.BeginGroupScope())
                _undo.AddCommand(() => log += "d", () => log += "-d", true);
            _undo.TryRedo();

            Assert.Equal("ab-bc-c-ad", log);
        }

        [Fact]
        public void AppendingMergesWithTheLastStep()
        {
            var value = 0;
            // The appended +10 joins the +1 step: value goes to 11, and a single undo takes it
            // back to 0 with no step left.
            _undo.AddCommand(() => value += 1, () => value -= 1, true);
            _undo.AppendCommand(() => value += 10, () => value -= 10, true);

            _undo.TryUndo();

            Assert.Equal(0, value);
            Assert.Empty(_undo.UndoStack);
        }
    

        [Fact]
        public void AddedObjectsAreFiledUnderTheFoldersOfTheirTypeInFolderOrder()
        {
            var scene = XRNode.New<XRScene>("Scene");
            scene.gameObject.AddComponent<XRLayerManager>();
            var walk = XRNode.New<XRAnimation>("Walk");
            var run = XRNode.New<XRAnimation>("Run");
            var image = XRNode.New<ImageMediaObject>("Logo");

            // Walk and Run end up together in [Animations], and the image in [Media], both under
            // [Data]. [Media] comes before [Animations] even though the image was added after
            // Walk, so the order follows the folders rather than the insertion order.
            scene.AddObject(walk);
            scene.AddObject(image);
            scene.AddObject(run);

            var animations = walk.transform.parent;
            Assert.Equal("[Animations]", animations.name);
            Assert.Same(animations, run.transform.parent);
            var data = animations.parent;
            Assert.Equal(new[] { "[Data]" }, Enumerable.Range(0, scene.transform.childCount).Select(i => scene.transform.GetChild(i).name));
            Assert.Equal(new[] { "[Media]", "[Animations]" }, Enumerable.Range(0, data.childCount).Select(i => data.GetChild(i).name));
            var media = image.transform.parent.GetComponent<XRFolder>();
            // Folder ids are the folder names without the brackets.
            Assert.Equal("Media", media.FolderId);
            Assert.Equal("Data", data.GetComponent<XRFolder>().FolderId);
            Assert.Same(animations, scene.GetNodeParent(typeof(XRAnimation)));
        }

        [Fact]
        public void AnObjectAlreadyInTheSceneKeepsItsPlace()
        {
            var scene = XRNode.New<XRScene>("Scene");
            scene.gameObject.AddComponent<XRLayerManager>();
            var walk = XRNode.New<XRAnimation>("Walk");
            // Walk is already a child of the scene, so AddObject keeps it there and creates no
            // folder.
            walk.transform.SetParent(scene.transform);

            scene.AddObject(walk);

            Assert.Same(scene.transform, walk.transform.parent);
            Assert.Empty(scene.GetObjects<XRFolder>());
        }
    

        /// <summary>A drop area of a view, as the views' drop handlers are.</summary>
        private class DropArea : MonoBehaviour, IDropItemHandler
        {
            /// <summary>
            /// Decides what CanDrop answers, so the same class serves as an accepting area or a
            /// refusing one.
            /// </summary>
            public bool Takes = true;
            public readonly List<string> Log = new List<string>();
            public bool HideDraggedItemOnHover => false;
            public bool CanDrop(IReadOnlyList<Transform> objects) => Takes;
            /// <summary>
            /// Logs only the first dragged object's name.
            /// </summary>
            public void OnDrop(Vector2 screenPos, IReadOnlyList<Transform> objects) => Log.Add("drop " + objects[0].name);
            public void OnBeginHover(Vector2 screenPos, IReadOnlyList<Transform> draggableObjects) => Log.Add("enter");
            public void OnHover(Vector2 screenPos, IReadOnlyList<Transform> draggableObjects) => Log.Add("hover");
            public void OnEndHover(IReadOnlyList<Transform> draggableObjects) => Log.Add("leave");
        }

        private static DragAndDropService DragService()
        {
            // The icon object stays inactive while the service is added and its Image field is set
            // by reflection. It is activated only after that, so the component is enabled with the
            // field already filled.
            var canvas = new GameObject("Canvas", typeof(RectTransform));
            var go = new GameObject("DragIcon", typeof(RectTransform));
            go.SetActive(false);
            go.transform.SetParent(canvas.transform, false);
            var service = go.AddComponent<DragAndDropService>();
            SetField(service, "Image", go.AddComponent<Image>());
            go.SetActive(true);
            return service;
        }

        /// <summary>
        /// An event whose current raycast hits target; this is how the service learns which object
        /// is under the pointer.
        /// </summary>
        private static PointerEventData Over(GameObject target) =>
            new PointerEventData(null) { pointerCurrentRaycast = new RaycastResult { gameObject = target } };

        [Fact]
        public void ADraggedObjectIsDroppedOnTheAreaUnderThePointer()
        {
            var service = DragService();
            var area = new GameObject("Viewport").AddComponent<DropArea>();
            var ended = 0;
            service.OnEndDrag.AddListener(() => ended++);

            // Trace: the first Drag logs "enter" and the second "hover". EndDrag then logs "leave"
            // before "drop Cube", and OnEndDrag fires once.
            service.BeginDrag(new DragData(new[] { new GameObject("Cube").transform }));
            service.Drag(Over(area.gameObject));
            service.Drag(Over(area.gameObject));
            service.EndDrag(Over(area.gameObject));

            Assert.Equal(new[] { "enter", "hover", "leave", "drop Cube" }, area.Log);
            Assert.Equal(1, ended);
        }

        [Fact]
        public void AnAreaThatRefusesTheObjectsOrAnEscapeGetsNoDrop()
        {
            var service = DragService();
            var refusing = new GameObject("Inspector").AddComponent<DropArea>();
            refusing.Takes = false;
            var area = new GameObject("Viewport").AddComponent<DropArea>();

            service.BeginDrag(new DragData(new[] { new GameObject("Cube").transform }));
            // An area whose CanDrop is false gets no hover calls and no drop at all.
            service.EndDrag(Over(refusing.gameObject));
            Assert.Empty(refusing.Log);

            service.BeginDrag(new DragData(new[] { new GameObject("Cube").transform }));
            service.Drag(Over(area.gameObject));
            // Escape is pressed and released across two frames in the middle of the drag, which
            // cancels it. The later EndDrag drops nothing; only the absence of "drop" is checked,
            // since the hover entries may already be logged.
            StandInInput.SetKey(KeyCode.Escape, true);
            StandInEngine.Step();
            StandInInput.SetKey(KeyCode.Escape, false);
            StandInEngine.Step();
            service.EndDrag(Over(area.gameObject));

            Assert.DoesNotContain(area.Log, entry => entry.StartsWith("drop"));
        }
    

        [Fact]
        public void LibraryTagsAndTheItemsTheyMarkAreKeptInTheirFile()
        {
            // Each new collection named "Media" sees the earlier changes, so every change is
            // written to the file right away without an explicit save. Selecting the same item
            // twice keeps a single mark. Removing a tag also drops the items it marked.
            var tags = new LibraryTagCollection("Media");
            var pumps = new TagObject { Name = "Pumps", Color = Color.red };
            var valves = new TagObject { Name = "Valves", Color = Color.blue };
            tags.Add(pumps);
            tags.Add(valves);
            tags.SelectItem("video-1", pumps, true);
            tags.SelectItem("video-1", pumps, true);
            tags.SelectItem("image-2", valves, true);
            tags.RemoveTag(valves);

            var read = new LibraryTagCollection("Media");

            var tag = Assert.Single(read.Tags);
            Assert.Equal((pumps.Id, "Pumps", Color.red), (tag.Id, tag.Name, tag.Color));
            Assert.True(read.IsItemSelected("video-1", pumps.Id));
            Assert.False(read.IsItemSelected("image-2", valves.Id));
            read.SelectItem("video-1", tag, false);
            Assert.False(new LibraryTagCollection("Media").IsItemSelected("video-1", pumps.Id));
        }
    

        [Fact]
        public void EachFileDialogContextRemembersTheFolderOfTheLastChosenFile()
        {
            // Each queued answer is taken by the next panel. When the queue is empty, the open
            // panel returns no paths and the save panel returns "", as a cancel does.
            var models = new[] { new SFB.ExtensionFilter("Models", "glb") };
            SFB.StandaloneFileBrowser.QueueAnswer("/data/models/pump.glb");
            Assert.Equal(new[] { "/data/models/pump.glb" }, FileBrowser.OpenFilePanel("Import", "Import", models, false));
            SFB.StandaloneFileBrowser.QueueAnswer("/data/out/scene.zip");
            FileBrowser.SaveFilePanel("Export", "Export", "scene", models);

            Assert.Empty(FileBrowser.OpenFilePanel("Import", "Import", models, true));
            Assert.Equal("", FileBrowser.SaveFilePanel("Export", "Export", "scene", models));

            // Each context stores the folder of its last chosen file under "FileBrowser." plus the
            // context name, and the later cancels leave it unchanged.
            Assert.Equal("/data/models", PlayerPrefs.GetString("FileBrowser.Import", ""));
            Assert.Equal("/data/out", PlayerPrefs.GetString("FileBrowser.Export", ""));
        }
    

        [Fact]
        public void ASelectionChangeIsOneUndoStepAndAnUnchangedOneIsNone()
        {
            // Injected from the same container, so selection changes are recorded on _undo.
            var selection = Create<SelectionManager>("Selection", m => _container.Inject(m));
            var events = _container.Resolve<IEventSystem>();
            var reported = new List<int>();
            var single = new List<string>();
            events.AddListener<TransformSelectionChanged>(e => reported.Add(e.Items.Count));
            events.AddListener<TransformItemSelected>(e => single.Add(e.Target.name));
            var pump = new GameObject("Pump").transform;
            var valve = new GameObject("Valve").transform;

            // Trace: adding pump reports 1 and the one TransformItemSelected, for "Pump". Adding
            // valve reports 2, and SingleSelect(valve) reports 1. Removing and re-adding valve
            // leaves the set unchanged: it still reports 1 but adds no undo step, so there are 3
            // steps. The two undos report 2 and 1, and the redo reports 2.
            selection.Modify(() => selection.Add(pump));
            selection.Modify(() => selection.Add(valve));
            selection.Modify(() => selection.SingleSelect(valve));
            selection.Modify(() => { selection.Remove(valve); selection.Add(valve); });
            Assert.Equal(3, _undo.UndoStack.Count);
            Assert.Equal(new[] { "Pump" }, single);

            _undo.TryUndo();
            // Undoing the single-select restores both items in their original order.
            Assert.Equal(new[] { pump, valve }, selection.Selected);
            _undo.TryUndo();
            Assert.Equal(new[] { pump }, selection.Selected);
            _undo.TryRedo();
            Assert.Equal(2, selection.Count);
            Assert.Equal(new[] { 1, 2, 1, 1, 2, 1, 2 }, reported);
        }
    }
}
