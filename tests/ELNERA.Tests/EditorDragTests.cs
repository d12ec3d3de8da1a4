using System.IO;
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.Localization;
using ELNERA.XRPlatform;
using ELNERA.XRProj;
using ELNERA.XRProjBase;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Object = UnityEngine.Object;

namespace ELNERA.Tests
{
    /// <summary>
    /// Drags and the play head in the editor as the Lobby scene holds it: library
    /// objects and models dragged onto the viewport, a hierarchy row onto the animations view, onto
    /// another row, and onto the procedures view, a track row onto another, a click and a drag on
    /// the timelines' rulers, the toast of fixed animation errors.
    /// </summary>
    public class EditorDragTests : EditorSceneTest
    {
        public EditorDragTests()
        {
            OpenEditor();
            CreateProject();
        }

        private static PointerEventData Over(Component target, Vector2 position = default) =>
            new PointerEventData(null) { position = position, pointerCurrentRaycast = new RaycastResult { gameObject = target.gameObject } };

        /// <summary>A row dragged by the pointer and let go over a view (by default at a point of the screen, else at a point of the target).</summary>
        private static void Drag(Component row, Component target, Vector2? at = null)
        {
            var pointer = Over(target, at ?? new Vector2(Screen.width / 2f, Screen.height / 4f));
            ExecuteEvents.Execute(row.gameObject, pointer, ExecuteEvents.beginDragHandler);
            ExecuteEvents.Execute(row.gameObject, pointer, ExecuteEvents.dragHandler);
            ExecuteEvents.Execute(row.gameObject, pointer, ExecuteEvents.endDragHandler);
            StandInEngine.Step();
        }

        private LibraryObjectItem Row(string id) => View<LibraryObjectsView>().List.Items[id];

        /// <summary>A pointer event on the ruler (the grid's time texts) of a timeline's container, at a time.</summary>
        private static void OnRuler<T>(Zenject.DiContainer timeline, float time, ExecuteEvents.EventFunction<T> handler) where T : IEventSystemHandler
        {
            var grid = timeline.Resolve<ITimelineGrid>();
            var ruler = ((TimelineGrid)grid).TextManager;
            var zero = grid.GetTimeInScreenPosition(Vector2.zero, false);
            var perPixel = (grid.GetTimeInScreenPosition(new Vector2(100f, 0f), false) - zero) / 100f;
            ExecuteEvents.Execute(ruler.gameObject, Over(ruler, new Vector2((time - zero) / perPixel, 0f)), handler);
        }

        /// <summary>A tree row dragged and let go over another row: in its middle, or up or down by a part of its height.</summary>
        private static void DragRow(Component row, Component target, float up = 0f) =>
            Drag(row, target, (Vector2)target.transform.position + new Vector2(0f, up * ((RectTransform)target.transform).rect.height));

        [Fact]
        public void AHierarchyRowLetGoOverAFoldersRowGoesIntoItUnlessTheDropIsRefused()
        {
            var pumps = AddObject<XRFolder>("Pumps");
            var valve = AddObject<XRObject>("Valve");
            var pipe = AddObject<XRObject>("Pipe");
            var root = valve.transform.parent;
            var tree = View<HierarchyView>().TreeView;
            tree.ExpandTo(valve.transform, t => t.parent);

            DragRow(tree.GetItemContainer(valve.transform), tree.GetItemContainer(pumps.transform));
            Assert.Equal(pumps.transform, valve.transform.parent);

            // A folder can't go into its own child, nor a row into a folder while the hierarchy shows a search.
            tree.ExpandTo(valve.transform, t => t.parent);
            DragRow(tree.GetItemContainer(pumps.transform), tree.GetItemContainer(valve.transform));
            Assert.Equal(root, pumps.transform.parent);
            var search = View<HierarchyView>().GetComponentInChildren<TMPro.TMP_InputField>();
            search.text = "p";
            DragRow(tree.GetItemContainer(pipe.transform), tree.GetItemContainer(pumps.transform));
            search.text = "";
            Assert.Equal(root, pipe.transform.parent);

            Undo.TryUndo();
            Assert.Equal(root, valve.transform.parent);
        }

        [Fact]
        public void ATrackRowLetGoOverTheTopOfAnotherMovesBeforeIt()
        {
            var animation = XRAnimation.Create("Blink");
            var first = animation.Add<VisibilityTrack>();
            var second = animation.Add<ColorTrack>();
            SceneManager.AddObject(animation);
            var view = View<AnimationsView>();
            view.Show();
            view.Load(animation);
            StandInEngine.Step();

            var tracks = Timeline.Resolve<Battlehub.UIControls.VirtualizingTreeView>();
            Component Row(TimelineNode track) => tracks.GetTreeViewItem(tracks.Items.Cast<ITrackDrawable>().Single(d => d.DataItem == track));
            DragRow(Row(second), Row(first), 0.4f);
            Assert.Equal(new TimelineTrack[] { second, first }, animation.Children);
        }

        [Fact]
        public void QrCodesAndASplineDraggedFromTheObjectsLibraryOntoTheViewportAreAdded()
        {
            var viewport = View<ViewportView>();
            Drag(Row("QrCode"), viewport);
            Drag(Row("QrCode"), viewport);
            Drag(Row("Spline"), viewport);

            // Each QR code takes the first code that no other uses.
            var codes = ActiveScene.GetComponentsInChildren<QrCodeLibObject>();
            Assert.Equal(new[] { "QR-01", "QR-02" }, codes.Select(q => q.QrCodeData));
            Assert.Equal("QrCode_QR-02", codes[1].name);
            Assert.Equal(2, ActiveScene.GetComponentInChildren<XRSpline>().PointCount);
            Assert.Equal(0f, codes[0].transform.position.y, 3);
        }

        [Fact]
        public void TheDummyWithItsSixHandlesAndAnAnimationPlayerAreAddedAndUndoneInOneStep()
        {
            Drag(Row("Dummy"), View<ViewportView>());

            var dummy = ActiveScene.GetComponentInChildren<Dummy>();
            var handles = new[] { dummy.Body, dummy.LeftHand, dummy.RightHand, dummy.LeftFoot, dummy.RightFoot, dummy.LookAt };
            Assert.Equal(6, handles.Distinct().Count(h => h != null && h.transform.parent == dummy.transform));
            Assert.NotNull(View<HierarchyView>().TreeView.GetItemContainer(dummy.transform));
            Undo.TryUndo();
            Assert.True(dummy == null);

            // The animation player tool gives back the player it took from the scene's pool.
            Drag(Row("AnimationPlayer"), View<ViewportView>());
            Undo.TryUndo();
            StandInEngine.Step();
            Assert.All(Errors, e => Assert.Equal("RestException: UserNotLoggedIn", e));
        }

        [Fact]
        public void AHierarchyRowDroppedOnTheAnimationsViewMakesATrack()
        {
            var cube = AddObject<XRObject>("Cube");
            var view = View<AnimationsView>();
            view.Show();
            var tree = View<HierarchyView>().TreeView;
            tree.ExpandTo(cube.transform, t => t.parent);

            Drag(tree.GetItemContainer(cube.transform), view.GetComponentInChildren<AnimationDropHandler>());
            Assert.True(view.GetComponentInChildren<TimelineDropMenuBuilder>().Target.Click("Track/" + nameof(ColorTrack)));

            var animation = ActiveScene.GetComponentInChildren<XRAnimation>();
            Assert.Equal(cube, Assert.IsType<ColorTrack>(Assert.Single(animation.Children)).Target);
        }

        [Fact]
        public void AClickOrADragOnTheRulerMovesThePlayHeadTheObjectFollowsAndFixedErrorsAreShown()
        {
            // An exposed animation hides the cube from 0 to 1 and shows it from 2 to 3; its first clip lacks its pre-extrapolation.
            var cube = AddObject<XRObject>("Cube");
            var animation = XRAnimation.Create("Blink");
            animation.Exposed = true;
            var track = animation.Add<VisibilityTrack>();
            track.Target = cube;
            ((VisibilityClip)track.AddClip(0f, 1f)).Visible = false;
            ((VisibilityClip)track.AddClip(2f, 1f)).Visible = true;
            SceneManager.AddObject(animation);
            var view = View<AnimationsView>();
            view.Show();
            view.Load(animation);
            StandInEngine.Step();

            var playHead = Timeline.Resolve<PlayHead>();

            OnRuler(Timeline, 0.5f, ExecuteEvents.pointerDownHandler);
            Assert.Equal(0.5f, playHead.Time, 2);
            Assert.False(cube.IsActive);
            var toast = Object.FindObjectOfType<DisplayAnimationErrorMessages>().GetComponentInChildren<Toast>();
            Assert.Equal("1 " + "{Text.Animation.ErrorsFixed}".GetLocalizedText(true), toast.GetComponentInChildren<TMPro.TMP_Text>().text);

            OnRuler(Timeline, 2.5f, ExecuteEvents.dragHandler);
            Assert.Equal(2.5f, playHead.Time, 2);
            Assert.True(cube.IsActive);
        }

        [Fact]
        public void AClickOnTheProceduresRulerSeeksTheDroppedAnimationsStep()
        {
            // An animation hides the cube from 0 to 1 and from 2 to 3, and shows it from 1 to 2.
            var cube = AddObject<XRObject>("Cube");
            var animation = XRAnimation.Create("New Animation");
            var track = animation.Add<VisibilityTrack>();
            track.Target = cube;
            ((VisibilityClip)track.AddClip(0f, 1f)).Visible = false;
            ((VisibilityClip)track.AddClip(1f, 1f)).Visible = true;
            ((VisibilityClip)track.AddClip(2f, 1f)).Visible = false;
            SceneManager.AddObject(animation);
            var view = View<ProceduresView>();
            view.Show();
            var tree = View<HierarchyView>().TreeView;
            tree.ExpandTo(animation.transform, t => t.parent);

            Drag(tree.GetItemContainer(animation.transform), view.GetComponentInChildren<ProcedureDropHandler>());
            var procedures = view.GetComponent<Zenject.GameObjectContext>().Container;
            var procedure = procedures.Resolve<ProceduresUIManager>().Procedure;
            Assert.Equal(3f, Assert.Single(Assert.Single(procedure.Tasks).Steps).Duration, 3);

            OnRuler(procedures, 1.5f, ExecuteEvents.pointerDownHandler);
            Assert.Equal(1.5f, procedures.Resolve<PlayHead>().Time, 2);
            Assert.Equal(1.5f, view.Player.AnimationPlayer.Time, 2);
            Assert.True(cube.IsActive);

            // The task deleted with the Delete key, the ruler seeks nothing: the cube is not hidden at 0.5 s.
            var selection = procedures.Resolve<ITimelineSelection>();
            selection.Modify(SelectionType.TRACK, () => { selection.Clear(); selection.Add(procedure.Tasks[0]); });
            Container.Resolve<IEventSystem>().Invoke(new EditorViewClicked(ProceduresView.ID));
            StandInInput.SetKey(KeyCode.Delete, true);
            StandInEngine.Step();
            StandInInput.SetKey(KeyCode.Delete, false);
            Assert.Empty(procedure.Tasks);
            OnRuler(procedures, 0.5f, ExecuteEvents.pointerDownHandler);
            Assert.True(cube.IsActive);
        }

        /// <summary>Imports a model with an animation through the models library's Import button.</summary>
        private LibraryModelItem ImportPumpModel()
        {
            var glb = Path.Combine(DataPath, "Import", "Pump.glb");
            Directory.CreateDirectory(Path.GetDirectoryName(glb));
            File.WriteAllBytes(glb, ModelImportTests.BuildGlb());
            SFB.StandaloneFileBrowser.QueueAnswer(glb);
            var models = View<LibraryModelView>();
            models.transform.Find("Import").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            var row = Assert.Single(models.GetModels());
            Assert.True(Pump(() => row.Data.IsComplete));
            return row;
        }

        [Fact]
        public void AModelWhoseFileCannotBeReadLeavesTheViewportNoLongerBusy()
        {
            var row = ImportPumpModel();
            File.WriteAllText(row.Data.Path, "not a model");

            Drag(row, View<ViewportView>());

            Assert.True(Pump(() => View<ViewportView>().Camera.CameraComponent.enabled));
            Assert.Null(ActiveScene.GetComponentInChildren<XRModel>());
        }

        [Fact]
        public void AModelWithAnAnimationIsAddedWithItsAnimationsFolder()
        {
            var row = ImportPumpModel();

            Drag(row, View<ViewportView>());
            Assert.True(Pump(() => ActiveScene.GetComponentInChildren<XRModel>() != null));

            var folder = ActiveScene.GetComponentsInChildren<XRFolder>().Single(f => f.name == "[Pump.glb]");
            Assert.Equal("Open", Assert.Single(folder.GetComponentsInChildren<XRAnimation>()).Name);
            Undo.TryUndo();
            Assert.True(folder == null && ActiveScene.GetComponentInChildren<XRModel>() == null);
        }
    }
}
