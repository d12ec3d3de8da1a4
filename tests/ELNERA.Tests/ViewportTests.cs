/*
 * Drives the editor's viewport with input from StandInInput and with direct handler calls, then
 * checks selection, transforms, undo and scene contents. The constructor opens a new project and,
 * after 60 frames, sets the camera at (0, 0, -10) looking down +z, so screen points such as the
 * centre map to known places in the world. Screen scales fractions of the screen size; Mouse moves
 * the pointer and sets the left button for one frame. Drops go through DragAndDropService, with
 * Over aiming the raycast at the viewport. Later tests go past the viewport: a web export served
 * over HTTP, the VR toggle and a presentation opened from the saved project.
 */
using System.IO;
using System.Linq;
using System.Net.Http;
using Battlehub.RTCommon;
using ELNERA.Localization;
using ELNERA.XRPlatform;
using ELNERA.XRProj;
using ELNERA.XRProjBase;
using ELNERA.XRSerializer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace ELNERA.Tests
{
    /// <summary>
    /// The editor's viewport: rectangle selection, the transform gizmo with undo and
    /// locked axes, drops from the library, the frame-target clip moving the editor's camera, the
    /// HTML5 run in a local server and a presentation started from the editor.
    /// </summary>
    public class ViewportTests : EditorSceneTest
    {
        public ViewportTests()
        {
            OpenEditor();
            CreateProject();
            // The camera goes to the scene's home first; then it looks down +z from 10 units away.
            StandInEngine.Run(60);
            Camera.transform.SetPositionAndRotation(new Vector3(0, 0, -10), Quaternion.identity);
        }

        private Transform Camera => View<ViewportView>().cameraViewport.Camera.transform;

        /// <summary>
        /// Example: on a 1920 × 1080 screen, Screen(0.3f, 0.7f) is (576, 756).
        /// </summary>
        private static Vector2 Screen(float x, float y) => new Vector2(UnityEngine.Screen.width * x, UnityEngine.Screen.height * y);

        /// <summary>A unit cube at a place: its mesh, its collider and its node.</summary>
        private XRObject Cube(string name, Vector3 position)
        {
            var cube = AddObject<XRObject>(name);
            cube.transform.position = position;
            var mesh = new Mesh();
            // Each bit of i picks one coordinate: bit 0 gives x, bit 1 gives y and bit 2 gives z,
            // each ±0.5. For example, i = 5 (binary 101) is (0.5, -0.5, 0.5).
            mesh.vertices = Enumerable.Range(0, 8).Select(i => new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f)).ToArray();
            cube.gameObject.AddComponent<MeshFilter>().sharedMesh = mesh;
            cube.gameObject.AddComponent<BoxCollider>();
            return cube;
        }

        private static PointerEventData Pointer(Vector2 position) =>
            new PointerEventData(null) { position = position, button = PointerEventData.InputButton.Left };

        /// <summary>
        /// Sets the position and the left button together, then runs one frame so the viewport's
        /// input polling sees both.
        /// </summary>
        private static void Mouse(Vector2 position, bool down)
        {
            StandInInput.MoveMouse(position);
            StandInInput.SetKey(KeyCode.Mouse0, down);
            StandInEngine.Step();
        }

        [Fact]
        public void AClickSelectsTheObjectUnderThePointerAndAClickOnNothingClears()
        {
            var pump = Cube("Pump", Vector3.zero);
            var selection = View<ViewportView>().GetComponent<ViewportSelection>();

            // The mouse is moved as well as the event carrying the position, so code that reads
            // either sees the centre, where the cube at the origin sits 10 units ahead.
            StandInInput.MoveMouse(Screen(0.5f, 0.5f));
            selection.OnPointerClick(Pointer(Screen(0.5f, 0.5f)));
            Assert.Equal(new[] { pump.transform }, Selection.Selected);

            StandInInput.MoveMouse(Screen(0.9f, 0.9f));
            // The point near the top right corner hits nothing, which clears the selection.
            selection.OnPointerClick(Pointer(Screen(0.9f, 0.9f)));
            Assert.Empty(Selection.Selected);
        }

        [Fact]
        public void ARectangleSelectsTheObjectsInsideIt()
        {
            var pump = Cube("Pump", new Vector3(-1, 0, 0));
            var valve = Cube("Valve", new Vector3(1, 0, 0));
            // At x 8 the tank lies outside the rectangle.
            var tank = Cube("Tank", new Vector3(8, 0, 0));
            var rect = View<ViewportView>().GetComponent<MouseRect>();

            var from = Screen(0.3f, 0.3f);
            var to = Screen(0.7f, 0.7f);
            // The handlers are called in drag order, with the mouse moved before OnDrag.
            rect.OnPointerDown(Pointer(from));
            rect.OnBeginDrag(Pointer(from));
            StandInInput.MoveMouse(to);
            rect.OnDrag(Pointer(to));
            rect.OnEndDrag(Pointer(to));

            // Sorted by name, since the selection's order is not part of the check.
            Assert.Equal(new[] { "Pump", "Valve" }, Selection.Selected.Select(t => t.name).OrderBy(n => n));
        }

        [Fact]
        public void AnImportedModelClickedIsSelectedAndShiftClickAddsASecondWhileThePointerOverTheViewportLogsNoError()
        {
            var viewport = View<ViewportView>();
            // The pointer over the viewport: its camera input reads the desktop's mouse and keyboard each frame.
            ((IPointerEnterHandler)viewport.cameraViewport).OnPointerEnter(null);
            StandInInput.MoveMouse(Screen(0.5f, 0.5f));
            StandInEngine.Run(5);
            var glb = Path.Combine(DataPath, "Pump.glb");
            // The GLB comes from the model import tests' builder and is written to disk for the
            // library to convert.
            File.WriteAllBytes(glb, ModelImportTests.BuildGlb(false));
            Container.Resolve<ModelLibraryManager>().Convert(glb);
            var item = Assert.Single(View<LibraryModelView>().GetModels());
            Assert.True(Pump(() => item.Data.IsComplete));
            var drag = Container.Resolve<DragAndDropService>();
            // Dropped twice on the viewport, one after the other (the model has no animations).
            for (var count = 1; count <= 2; count++)
            {
                drag.BeginDrag(new DragData(new[] { item.transform }));
                drag.EndDrag(Over(viewport));
                // Each drop is waited for until the scene holds one more model.
                Assert.True(Pump(() => ActiveScene.GetComponentsInChildren<XRModel>().Length == count));
            }
            var models = ActiveScene.GetComponentsInChildren<XRModel>();
            // The models are moved apart so each one can be clicked on its own.
            models[0].Position = new Vector3(-2, 0, 0);
            models[1].Position = new Vector3(1, 0, 0);
            // The parts that hold the triangle, clicked at its mesh's centre.
            var bodies = models.Select(m => m.GetComponentsInChildren<XRModelPart>().Single(p => p.name == "Body").transform).ToArray();
            var selection = viewport.GetComponent<ViewportSelection>();
            void Click(Transform body)
            {
                // The world centre of the body's mesh bounds, projected through the viewport's
                // camera.
                Vector2 point = viewport.cameraViewport.Camera.WorldToScreenPoint(body.TransformPoint(body.GetComponent<MeshFilter>().sharedMesh.bounds.center));
                StandInInput.MoveMouse(point);
                selection.OnPointerClick(Pointer(point));
            }

            Click(bodies[0]);
            Assert.Equal(new[] { bodies[0] }, Selection.Selected);
            // Right shift is held through a step, so the second click adds to the selection
            // instead of replacing it.
            StandInInput.SetKey(KeyCode.RightShift, true);
            StandInEngine.Step();
            Click(bodies[1]);
            // Both bodies, in click order.
            Assert.Equal(bodies, Selection.Selected);
            // The only error is the storage's refusal (nobody is signed in).
            Assert.All(Errors, e => Assert.Equal("RestException: UserNotLoggedIn", e));
        }

        /// <summary>
        /// Drags the move handle's X axis 100 pixels to the right: the handle is drawn 100 pixels
        /// long from the selection's centre, which is the screen's centre here.
        /// </summary>
        private void DragMoveHandleAlongX()
        {
            // A step first, so the gizmo sits on the new selection.
            StandInEngine.Step();
            var centre = Screen(0.5f, 0.5f);
            // Pressing 60 px right of centre lands on the X handle, which is drawn 100 px long.
            // Moving to 160 px drags it 100 px, and the release happens at the same point.
            Mouse(centre + new Vector2(60, 0), true);
            Mouse(centre + new Vector2(160, 0), true);
            Mouse(centre + new Vector2(160, 0), false);
        }

        [Fact]
        public void TheGizmoMovesTheSelectionAndUndoPutsItBack()
        {
            var pump = Cube("Pump", new Vector3(-1, 0, 0));
            var valve = Cube("Valve", new Vector3(1, 0, 0));
            Select(Selection, pump.transform, valve.transform);

            DragMoveHandleAlongX();

            // The pump started at -1 and has moved past -0.5; the 2-unit spacing to the valve and
            // the height of 0 are kept.
            Assert.True(pump.transform.position.x > -0.5f);
            Assert.Equal(pump.transform.position.x + 2, valve.transform.position.x, 3);
            Assert.Equal(0, pump.transform.position.y, 3);

            Undo.TryUndo();
            Assert.Equal(new Vector3(-1, 0, 0), pump.transform.position);
            Assert.Equal(new Vector3(1, 0, 0), valve.transform.position);
        }

        [Fact]
        public void ALockedAxisDoesNotMove()
        {
            var pump = Cube("Pump", new Vector3(-1, 0, 0));
            var valve = Cube("Valve", new Vector3(1, 0, 0));
            // PositionX on LockAxes pins the pump, while the valve, also selected, still moves.
            pump.gameObject.AddComponent<LockAxes>().PositionX = true;
            Select(Selection, pump.transform, valve.transform);

            DragMoveHandleAlongX();

            Assert.Equal(new Vector3(-1, 0, 0), pump.transform.position);
            Assert.True(valve.transform.position.x > 1.5f);
        }

        [Fact]
        public void PickingAVertexPutsThePivotThereAndTheGizmoOnIt()
        {
            var panel = AddObject<XRObject>("Panel");
            panel.transform.position = new Vector3(0, 0, 2);
            // A triangle 2 units ahead whose top vertex is at (0, 1, 2) in the world.
            var mesh = new Mesh { vertices = new[] { new Vector3(-1, -1, 0), new Vector3(1, -1, 0), new Vector3(0, 1, 0) }, triangles = new[] { 0, 1, 2 } };
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            panel.gameObject.AddComponent<MeshFilter>().sharedMesh = mesh;
            panel.gameObject.AddComponent<MeshCollider>().sharedMesh = mesh;
            var pivot = Container.Resolve<PivotEditor>();
            var viewport = View<ViewportView>().cameraViewport;
            ((IPointerEnterHandler)viewport).OnPointerEnter(null);

            pivot.Enable(panel.transform);
            pivot.Mode = PivotMode.VERTEX;
            // Just above the screen's centre, nearest the top vertex; a press and release in
            // VERTEX mode picks it.
            Mouse(Screen(0.5f, 0.55f), true);
            Mouse(Screen(0.5f, 0.55f), false);

            Assert.Equal(new Vector3(0, 1, 2), pivot.GetPosition());
            // The gizmo handler's target follows the new pivot.
            Assert.Equal(pivot.GetPosition(), Container.Resolve<TransformGizmoHandler>().Target.position);
        }

        [Fact]
        public void AClickOnTheOrientationCubesFaceTurnsTheCameraToLookAlongIt()
        {
            // The cube turns against the camera each frame.
            StandInEngine.Step();
            var gizmo = Object.FindObjectOfType<XRSceneGizmo>();
            var face = gizmo.GetComponentsInChildren<XRSceneGizmoPart>().Single(p => p.Direction == Vector3.right);
            // The +x face's position in the gizmo camera's viewport, from 0 to 1 on each axis.
            Vector2 onCube = gizmo.GetComponent<UnityEngine.Camera>().WorldToViewportPoint(face.transform.position);
            // The cube is drawn in the viewport's top left corner, 100 pixels wide.
            var screen = new Vector2(onCube.x * 100, UnityEngine.Screen.height - 100 + onCube.y * 100);

            Mouse(screen, true);
            Mouse(screen, false);
            // Sixty frames let the camera's turn finish.
            StandInEngine.Run(60);

            // Clicking the +x face makes the camera look along -x.
            Assert.True(Vector3.Angle(Vector3.left, Camera.forward) < 0.5f, Camera.forward.ToString());
        }

        [Fact]
        public void HidingTheSelectionHidesItAndUndoShowsIt()
        {
            var pump = Cube("Pump", Vector3.zero);
            var renderer = pump.gameObject.AddComponent<MeshRenderer>();
            // Registered as a layer item, so the toolbar's Hide can act on it.
            ActiveScene.LayerManager.RegisterItem(pump.gameObject.AddComponent<XRLayerItem>());
            Select(Selection, pump.transform);
            var hide = View<ViewportView>().GetComponentInChildren<ViewportVisibilityToolbar>().transform.Find("Hide").GetComponent<Button>();

            hide.onClick.Invoke();
            Assert.False(renderer.enabled);
            Undo.TryUndo();
            Assert.True(renderer.enabled);
        }

        [Fact]
        public void ASnapshotOfTheViewportBecomesTheProjectsPreviewAndUndoPutsTheOldOneBack()
        {
            var old = ActiveScene.PreviewImage;
            var picture = View<ViewportView>().GetComponentInChildren<ViewportPictureView>();

            picture.SnapshotButton.onClick.Invoke();
            // The preview is replaced after the click, so frames are run until it changes, up to a
            // limit of 10.
            Assert.True(StandInEngine.RunUntil(() => ActiveScene.PreviewImage != old, 10));
            Assert.Equal((512, 512), (ActiveScene.PreviewImage.width, ActiveScene.PreviewImage.height));
            // The preview view shows the same texture the scene now holds.
            Assert.Same(ActiveScene.PreviewImage, picture.PreviewImage.texture);

            Undo.TryUndo();
            Assert.Same(old, ActiveScene.PreviewImage);
        }

        /// <summary>
        /// The raycast result names the target, so the drop is handled as if it were over that
        /// object; the position is the screen's centre.
        /// </summary>
        private static PointerEventData Over(Component target) =>
            new PointerEventData(null) { position = Screen(0.5f, 0.5f), pointerCurrentRaycast = new RaycastResult { gameObject = target.gameObject } };

        [Fact]
        public void AnImageDroppedFromTheLibraryIsAddedToTheSceneAndADropTheViewportRefusesIsNot()
        {
            var path = Path.Combine(DataPath, "logo.png");
            // A blank 4 × 2 PNG.
            File.WriteAllBytes(path, new Texture2D(4, 2).EncodeToPNG());
            string error = null;
            var library = Container.Resolve<MediaLibraryManager>();
            library.AddMedia(path, e => error = e);
            Assert.Null(error);
            var media = library.Files.Values.Single();
            Assert.True(Pump(() => media.IsLoaded));
            var item = View<LibraryMediaView>().MediaList.GetItem(media.Id);
            var drag = Container.Resolve<DragAndDropService>();
            var viewport = View<ViewportView>();
            // The scene's nodes before the drop, inactive ones included, so the drop's additions
            // can be found by difference.
            var before = ActiveScene.GetComponentsInChildren<XRNode>(true);

            // Two items at once are refused.
            drag.BeginDrag(new DragData(new[] { item.transform, item.transform }));
            drag.EndDrag(Over(viewport));
            // The scene is unchanged after the refused drop.
            Assert.Equal(before, ActiveScene.GetComponentsInChildren<XRNode>(true));

            drag.BeginDrag(new DragData(new[] { item.transform }));
            drag.EndDrag(Over(viewport));
            // The image comes filed under the folders of its type.
            var added = Assert.Single(ActiveScene.GetComponentsInChildren<XRNode>(true).Except(before).OfType<MediaObject>());
            Assert.IsType<ImageMediaObject>(added);
            Assert.Equal("logo.png", added.name);
            Undo.TryUndo();
            // Unity's overloaded == reports a destroyed object as null, so this checks that undo
            // destroyed the node.
            Assert.True(added == null);
        }

        [Fact]
        public void AFrameTargetClipMovesTheEditorsCamera()
        {
            var animation = XRAnimation.Create("Tour");
            var track = animation.Add<FrameTargetTrack>();
            track.Target = ActiveScene;
            var clip = track.AddClip(0f, 0.5f);
            clip.RelativePosition = new Vector3(0, 5, -5);
            // The clip lasts 0.5 s; the camera must reach (0, 5, -5) and face down and forward,
            // toward (0, -1, 1).
            clip.RelativeDirection = new Vector3(0, -1, 1).normalized;
            SceneManager.AddObject(animation);
            var camera = Camera;
            var view = View<AnimationsView>();
            view.Show();
            // The animation is added to the scene and loaded into the animations view before the
            // container's player plays it.
            view.Load(animation);

            Container.Resolve<IAnimationPlayer>().Play();

            Assert.True(StandInEngine.RunUntil(() => Vector3.Distance(camera.position, new Vector3(0, 5, -5)) < 0.01f, 120));
            Assert.True(Vector3.Angle(camera.forward, clip.RelativeDirection) < 0.1f);
        }

        [Fact]
        public void TheHtml5RunnerServesTheEditorsWebExportOnThisMachine()
        {
            // One procedure with one task and one step; its serialization id appears in one of the
            // links.
            var procedure = ProcedureUtil.GetBuilder("Start-up").AddTask("Prepare").AddStep("Open").Done();
            SceneManager.AddObject(procedure);
            // The folder the user picks, empty.
            var export = Directory.CreateDirectory(Path.Combine(DataPath, "export")).FullName;
            // The file dialog will answer with this folder.
            SFB.StandaloneFileBrowser.QueueAnswer(export);
            var runner = View<Html5RunnerWindow>();
            var start = runner.transform.Find("Start").GetComponent<Button>();

            var fileMenu = Object.FindObjectOfType<SceneFileMenuBuilder>().GetComponent<Battlehub.UIControls.MenuControl.Menu>();
            fileMenu.Open();
            Assert.True(fileMenu.Click("ExportHtml5"));
            // Waits until the runner window is shown and its Start button can be pressed.
            Assert.True(Pump(() => runner.IsVisible && start.interactable));

            var list = runner.GetComponentInChildren<Html5UrlList>();
            start.onClick.Invoke();
            try
            {
                // One URL ends with /home.html; the procedure's link swaps home.html for a query
                // naming its id, and the list maps that link to the procedure's name.
                var home = list.Items.Keys.Single(url => url.EndsWith("/home.html"));
                var link = home.Replace("home.html", "?procedureId=" + procedure.GetSerializationId());
                Assert.Equal("Start-up", list.Items[link].Data);
                using var client = new HttpClient();
                var root = home.Replace("localhost", "127.0.0.1").Replace("home.html", "");
                // The HTML5 player (a placeholder here) and the project the export wrote beside it.
                var player = Path.Combine(Application.streamingAssetsPath, "Web");
                Assert.Equal(File.ReadAllText(Path.Combine(player, "home.html")), client.GetStringAsync(root + "home.html").Result);
                Assert.Equal(File.ReadAllText(Path.Combine(player, "index.html")), client.GetStringAsync(link.Replace("localhost", "127.0.0.1")).Result);
                Assert.Contains("Start-up", client.GetStringAsync(root + "project/web.json").Result);
                // A file that is not there gets a 404.
                var missing = client.GetAsync(root + "missing.js").Result;
                Assert.Equal(System.Net.HttpStatusCode.NotFound, missing.StatusCode);
            }
            finally
            {
                // Stop runs even when an assertion fails, so the server does not stay up.
                runner.transform.Find("Stop").GetComponent<Button>().onClick.Invoke();
            }

            // Stopping empties the URL list.
            Assert.Empty(list.Items);
        }

        [Fact]
        public void TheVRSwitchWithNoHeadsetSaysSoAndLeavesXROff()
        {
            var view = View<PresentationView>();
            var toggle = view.transform.Find("VR").GetComponent<Toggle>();
            var warning = view.transform.Find("VRWarning").GetComponent<TMPro.TextMeshProUGUI>();

            toggle.isOn = true;
            // The result is not asserted here; the Equal below reports a timeout.
            StandInEngine.RunUntil(() => warning.text == "{Text.NoVR}".GetLocalizedText(true), 120);
            Assert.Equal("{Text.NoVR}".GetLocalizedText(true), warning.text);
            Assert.True(warning.enabled);
            // XR stays off after the refusal.
            Assert.False(UnityEngine.XR.XRSettings.enabled);
        }

        [Fact]
        public void APresentationStartedFromTheEditorLoadsOffline()
        {
            // Registers the Presentation scene under its enum's index, with an empty callback.
            UnityEngine.SceneManagement.SceneManager.RegisterScene((int)XRAppScene.Presentation, "Presentation", () => { });
            // The project is saved first, and joining then reads the saved file project.
            var saving = SceneManager.Save().AsTask();
            Assert.True(Pump(() => saving.IsCompleted));
            var project = ProjectManager.FileProject;
            var loader = Container.Resolve<PresentationLoader>();
            XRScene loaded = null;
            loader.OnFinishLoad.AddListener((scene, data) => loaded = scene);

            View<PresentationView>().JoinPresentation(project, JoinPresentationOptions.Offline);

            Assert.True(Pump(() => loaded != null, 30));
            Assert.Equal(XRAppScene.Presentation, App.Scene);
            Assert.Equal("Plant", loader.ProjectName);
            // Either offline mode or being in a room is accepted.
            Assert.True(Photon.Pun.PhotonNetwork.OfflineMode || Photon.Pun.PhotonNetwork.InRoom);
        }
    }
}
