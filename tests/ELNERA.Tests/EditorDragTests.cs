using System.IO;
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.Localization;
using ELNERA.XRProj;
using ELNERA.XRProjBase;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Object = UnityEngine.Object;

namespace ELNERA.Tests
{
    /// <summary>
    /// Drags and the play head in the editor as the Lobby scene holds it (issue 26): library
    /// objects and models dragged onto the viewport, a hierarchy row onto the animations view, a
    /// click and a drag on the timeline's ruler, the toast of fixed animation errors.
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

        /// <summary>A row dragged by the pointer and let go over a view.</summary>
        private static void Drag(Component row, Component target)
        {
            var pointer = Over(target, new Vector2(Screen.width / 2f, Screen.height / 4f));
            ExecuteEvents.Execute(row.gameObject, pointer, ExecuteEvents.beginDragHandler);
            ExecuteEvents.Execute(row.gameObject, pointer, ExecuteEvents.dragHandler);
            ExecuteEvents.Execute(row.gameObject, pointer, ExecuteEvents.endDragHandler);
            StandInEngine.Step();
        }

        private LibraryObjectItem Row(string id) => View<LibraryObjectsView>().List.Items[id];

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

            var grid = Timeline.Resolve<ITimelineGrid>();
            var ruler = ((TimelineGrid)grid).TextManager;
            var zero = grid.GetTimeInScreenPosition(Vector2.zero, false);
            var perPixel = (grid.GetTimeInScreenPosition(new Vector2(100f, 0f), false) - zero) / 100f;
            PointerEventData At(float time) => Over(ruler, new Vector2((time - zero) / perPixel, 0f));
            var playHead = Timeline.Resolve<PlayHead>();

            ExecuteEvents.Execute(ruler.gameObject, At(0.5f), ExecuteEvents.pointerDownHandler);
            Assert.Equal(0.5f, playHead.Time, 2);
            Assert.False(cube.IsActive);
            var toast = Object.FindObjectOfType<DisplayAnimationErrorMessages>().GetComponentInChildren<Toast>();
            Assert.Equal("1 " + "{Text.Animation.ErrorsFixed}".GetLocalizedText(true), toast.GetComponentInChildren<TMPro.TMP_Text>().text);

            ExecuteEvents.Execute(ruler.gameObject, At(2.5f), ExecuteEvents.dragHandler);
            Assert.Equal(2.5f, playHead.Time, 2);
            Assert.True(cube.IsActive);
        }

        [Fact]
        public void AModelWithAnAnimationIsAddedWithItsAnimationsFolder()
        {
            var glb = Path.Combine(DataPath, "Import", "Pump.glb");
            Directory.CreateDirectory(Path.GetDirectoryName(glb));
            File.WriteAllBytes(glb, ModelImportTests.BuildGlb());
            SFB.StandaloneFileBrowser.QueueAnswer(glb);
            var models = View<LibraryModelView>();
            models.transform.Find("Import").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            var row = Assert.Single(models.GetModels());
            Assert.True(Pump(() => row.Data.IsComplete));

            Drag(row, View<ViewportView>());
            Assert.True(Pump(() => ActiveScene.GetComponentInChildren<XRModel>() != null));

            var folder = ActiveScene.GetComponentsInChildren<XRFolder>().Single(f => f.name == "[Pump.glb]");
            Assert.Equal("Open", Assert.Single(folder.GetComponentsInChildren<XRAnimation>()).Name);
            Undo.TryUndo();
            Assert.True(folder == null && ActiveScene.GetComponentInChildren<XRModel>() == null);
        }
    }
}
