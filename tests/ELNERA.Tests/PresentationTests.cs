/*
 * Drives the presentation flow end to end from the License scene. OpenApplication starts the
 * scene, resolves the PresentationLoader from the project container and records every status the
 * loader reports; each test then writes a zipped project and asks the loader to open it. The
 * loader's events (status changes, finished load, task errors) are the only view of its progress,
 * so every check first pumps the engine until the awaited event has fired. An offline load must
 * end in the Presentation scene inside a Photon room, a join that fails must unwind back to the
 * Lobby, and a project whose scene asset is missing must leave nothing active. The classes after
 * it check the layers panel rows and the procedure bookmarks in that same scene.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ELNERA.BaseUnity;
using ELNERA.BaseVR;
using ELNERA.XRPlatform;
using ELNERA.XRProjBase;
using ELNERA.XRSerializer;
using Ionic.Zip;
using Newtonsoft.Json;
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using XRProj.Project;
using Zenject;
using Object = UnityEngine.Object;
using PresentationScene = ELNERA.XRPlatform.PresentationScene;

namespace ELNERA.Tests
{
    /// <summary>
    /// Opening a presentation behind the licence: the application's installers as the License scene
    /// creates them (the presentation loader's and the connection's among them), into the host's
    /// Presentation scene and back to its Lobby.
    /// </summary>
    public class PresentationTests : LicenseSceneTest
    {
        /// <summary>
        /// Set by OpenApplication, so every test must call that before touching the loader.
        /// </summary>
        private PresentationLoader _loader;
        /// <summary>
        /// Every task id the loader reports through OnChangeStatus, in the order reported, compared
        /// against the expected task sequence.
        /// </summary>
        private readonly List<PresentationTaskId> _steps = new List<PresentationTaskId>();

        private void OpenApplication()
        {
            StartScene();

            // The project container exists only once the scene has started, so it is resolved
            // after StartScene.
            var container = ProjectContext.Instance.Container;
            _loader = container.Resolve<PresentationLoader>();
            // Subscribing before LoadProject is called lets the list catch the very first task
            // too.
            _loader.OnChangeStatus.AddListener(_steps.Add);
        }

        /// <summary>A project file as the editor saves it: meta, preview and its scene with a layer manager.</summary>
        private PhysicalXRFileProject WriteProject()
        {
            // A live scene with one layer is built, serialized to the JSON the scene importer
            // reads, and then destroyed, so only the copy in the file remains.
            var scene = XRNode.New<XRScene>("Plant");
            scene.gameObject.AddComponent<XRLayerManager>().CreateLayer("pipes", "Pipes");
            var json = new Serializer().Serialize(scene.gameObject, out _);
            Object.DestroyImmediate(scene.gameObject);

            var path = Path.Combine(DataPath, "plant.xrf");
            using (var zip = new ZipFile())
            {
                // The meta's name "Plant" is what ProjectName reports once the project is loaded.
                zip.AddEntry(XRFileProject.PROJ_META_ENTRY, JsonConvert.SerializeObject(new XRProjectMeta { Id = "plant", Name = "Plant", DateModified = DateTime.Now }));
                zip.AddEntry(XRFileProject.PROJ_PREVIEW_ENTRY, new Texture2D(2, 2).EncodeToPNG());
                // The asset meta's version is taken from XRSceneImporter itself, so it matches the
                // version the running importer reports.
                var meta = new AssetMetadata("plant", "Plant.xrs") { SerializedVersion = AssetUtils.GetImporterVersion(typeof(XRSceneImporter)) };
                // The entry name joins the project id and the asset file name, and the asset's
                // .meta entry sits beside it under the same name.
                zip.AddEntry("Assets/plant_Plant.xrs", Encoding.UTF8.GetBytes(json));
                zip.AddEntry("Assets/plant_Plant.xrs.meta", JsonConvert.SerializeObject(meta));
                zip.Save(path);
            }

            return new PhysicalXRFileProject(path);
        }

        [Fact]
        public void AnOfflinePresentationRunsItsTasksInOrderAndOpensTheProjectScene()
        {
            OpenApplication();
            var project = WriteProject();
            XRScene loaded = null;
            // The finish event hands over the loaded scene, which is kept for the checks below.
            _loader.OnFinishLoad.AddListener((scene, data) => loaded = scene);

            // "extra" is session data, read back later through SessionData.
            _loader.LoadProject(project, JoinPresentationOptions.Offline, "extra");

            // Loading runs across frames, so the engine is pumped until the finish event fires,
            // within the limit given.
            Assert.True(Pump(() => loaded != null, 30));
            // Even offline, all three tasks run, JoinRoom included, and the room checks below show
            // it ends inside a room.
            Assert.Equal(new[] { PresentationTaskId.LoadScene, PresentationTaskId.LoadAssemblies, PresentationTaskId.JoinRoom }, _steps);
            Assert.Equal(XRAppScene.Presentation, App.Scene);
            Assert.Same(project, _loader.ActiveProject);
            Assert.Equal("Plant", _loader.ProjectName);
            Assert.Equal("extra", _loader.SessionData);
            Assert.Same(loaded, _loader.ActiveScene);
            Assert.True(loaded.IsActive);
            Assert.True(PhotonNetwork.InRoom);
            // The room tells which save of which project it presents.
            Assert.True(PhotonNetwork.CurrentRoom.CheckProject(project));
            // An offline load names the room "Offline" and leaves it public.
            Assert.Equal("Offline", PhotonNetwork.CurrentRoom.GetRoomDescription());
            Assert.False(PhotonNetwork.CurrentRoom.IsPrivate());
            Assert.NotNull(RenderSettings.skybox);
            // The multi-user processing gives the scene's layers their networked access.
            var layers = loaded.GetComponent<NetLayerManager>();
            Assert.NotNull(layers);
            // A flag set through the networked manager must land on the scene's own layer manager.
            layers.SetFlags("pipes", XRLayerFlag.Hide);
            Assert.True(loaded.LayerManager.GetLayer("pipes").HasFlag(XRLayerFlag.Hide));
            // The resetter puts every layer back to no flags.
            loaded.GetComponent<XRLayerManagerResetter>().ResetToDefaults();
            Assert.Equal(XRLayerFlag.None, loaded.LayerManager.GetLayer("pipes").Flags);
            // The loading screen must be hidden once loading has finished.
            Assert.False(Loading.IsVisible);
        }

        [Fact]
        public void AFailingTaskIsRetriedThenReportedAndTheTasksBeforeItAreUndone()
        {
            OpenApplication();
            PresentationTaskException error = null;
            _loader.OnTaskError.AddListener(e => error = e);

            // A join by room code fails at the JoinRoom task here, as the reported error shows.
            _loader.LoadProject(WriteProject(), new JoinPresentationOptions { Mode = JoinPresentationMode.Join, RoomCode = "ABC123" });

            Assert.True(Pump(() => error != null, 30));
            Assert.Equal(PresentationTaskId.JoinRoom, error.Id);
            // The status list holds each task once, the failing one included.
            Assert.Equal(new[] { PresentationTaskId.LoadScene, PresentationTaskId.LoadAssemblies, PresentationTaskId.JoinRoom }, _steps);
            // After the error, the loader undoes the earlier tasks and the app goes back to the
            // Lobby; this can take further frames, hence a second pump.
            Assert.True(Pump(() => App.Scene == XRAppScene.Lobby, 5));
            // Undoing leaves no active project, no active scene and no room.
            Assert.Null(_loader.ActiveProject);
            Assert.Null(_loader.ActiveScene);
            Assert.False(PhotonNetwork.InRoom);
        }

        [Fact]
        public void AProjectWithoutItsSceneFailsToLoadAndLeavesNoActiveProject()
        {
            OpenApplication();
            // This archive holds only the meta and the preview, with no scene asset.
            var path = Path.Combine(DataPath, "empty.xrf");
            using (var zip = new ZipFile())
            {
                zip.AddEntry(XRFileProject.PROJ_META_ENTRY, JsonConvert.SerializeObject(new XRProjectMeta { Id = "empty", Name = "Empty", DateModified = DateTime.Now }));
                zip.AddEntry(XRFileProject.PROJ_PREVIEW_ENTRY, new Texture2D(2, 2).EncodeToPNG());
                zip.Save(path);
            }

            _loader.LoadProject(new PhysicalXRFileProject(path), JoinPresentationOptions.Offline);

            // Only two statuses are reported before the load gives up and the app returns to the
            // Lobby.
            Assert.True(Pump(() => _steps.Count == 2 && App.Scene == XRAppScene.Lobby, 30));
            // The active project is cleared after the scene change, so it gets its own pump.
            Assert.True(Pump(() => _loader.ActiveProject == null, 5));
            // With nothing open, LeavePresentation returns null.
            Assert.Null(_loader.LeavePresentation());
        }
    }
}

namespace ELNERA.Tests
{
    /// <summary>The presentation's layers panel list, in the Presentation scene's menu: one row of toggles per layer of the scene.</summary>
    public class PresentationLayersTests : LicenseSceneTest
    {
        /// <summary>
        /// Opens the Presentation scene, clicks the one menu button labelled "Layers" (Single
        /// throws unless exactly one button matches), and returns the list view that click shows.
        /// </summary>
        private PresentationLayersListView OpenList()
        {
            OpenScene(XRAppScene.Presentation);
            var menu = Object.FindObjectOfType<PresentationMenu>();
            menu.GetComponentsInChildren<PresentationMenuButton>().Single(b => b.GetComponentInChildren<TMPro.TextMeshProUGUI>().text == "Layers").onClick.Invoke();
            return Object.FindObjectOfType<PresentationLayersListView>();
        }

        [Fact]
        public void TheTogglesAndTheLayerFlagsFollowEachOtherAndResetClearsThem()
        {
            // This layer manager sits on a scene built here, not on a loaded presentation; the
            // list reads and writes it directly through AddItem.
            var manager = XRNode.New<XRScene>("Plant").gameObject.AddComponent<XRLayerManager>();
            // pipes starts with XRay set, so the row's initial toggles can be checked against it.
            manager.CreateLayer("pipes", "Pipes").Flags = XRLayerFlag.XRay;
            manager.CreateLayer("tanks", "Tanks");
            var list = OpenList();
            var pipes = list.AddItem("pipes", manager);
            var tanks = list.AddItem("tanks", manager);

            Assert.Equal("Pipes", pipes._nameText.text);
            Assert.True(pipes._xRayToggle.isOn);
            Assert.False(pipes._hideToggle.isOn);

            // Turning a toggle on adds its flag to those already set: here Hide joins XRay.
            pipes._hideToggle.isOn = true;
            Assert.Equal(XRLayerFlag.Hide | XRLayerFlag.XRay, manager.GetLayer("pipes").Flags);
            Assert.Equal(XRLayerFlag.None, manager.GetLayer("tanks").Flags);

            // A change made elsewhere (an animation's layer clip) shows on that layer's row only.
            manager.SetFlags("tanks", XRLayerFlag.CutPlane);
            Assert.True(tanks._cutToggle.isOn);
            Assert.False(pipes._cutToggle.isOn);

            // ResetItems clears the flags in the manager, and the rows' toggles follow.
            list.ResetItems();
            Assert.Equal(XRLayerFlag.None, manager.GetLayer("pipes").Flags);
            Assert.Equal(XRLayerFlag.None, manager.GetLayer("tanks").Flags);
            Assert.False(pipes._hideToggle.isOn || tanks._cutToggle.isOn);

            // A removed row stops listening, so a later flag change leaves its toggle off.
            list.RemoveItem("tanks");
            manager.SetFlags("tanks", XRLayerFlag.Hide);
            Assert.False(tanks._hideToggle.isOn);
        }
    }
}

namespace ELNERA.Tests
{
    /// <summary>
    /// The presentation's bookmarks, in the Presentation scene's menu: the tasks of the procedure
    /// chosen in the procedures dropdown, each one seeking the procedures player to its first step.
    /// </summary>
    public class BookmarkTests : LicenseSceneTest
    {
        [Fact]
        public void ChoosingAProcedureListsItsTasksAsBookmarksAndABookmarkSeeksToItsFirstStep()
        {
            StartScene();
            var loader = ProjectContext.Instance.Container.Resolve<PresentationLoader>();
            loader.LoadProject(new PhysicalXRFileProject(SceneTests.WriteProject(DataPath, "plant", "Plant")), JoinPresentationOptions.Offline, false);
            // A player owner appearing is the sign that the offline presentation has finished
            // loading.
            Assert.True(Pump(() => PlayerController.Owner != null, 30));
            var presentation = Object.FindObjectOfType<PresentationScene>();
            var procedure = ProcedureUtil.GetBuilder("Assembly")
                .AddTask("Prepare").AddStep("Open").AddStep("Check")
                .AddTask("Fit").AddStep("Insert")
                .Done();
            // These are all three steps: two in Prepare and one in Fit. Each gets a short colour
            // animation, since the player counts only steps that have one.
            foreach (var step in new[] { procedure[0][0], procedure[0][1], procedure[1][0] })
            {
                var animation = XRAnimation.Create(step.name);
                animation.Add<ColorTrack>().AddClip(0f, 0.5f);
                step.SetTarget(animation);
            }
            // This text field gives the Fit bookmark its label.
            procedure[1].SetTextField("task_name", "Fit the pump");
            // Parenting the procedure under the active scene puts it where the scene's procedure
            // listing finds it.
            procedure.transform.SetParent(presentation.ActiveScene.transform, false);
            // Selecting the scene again lists its procedures anew, the one just added among them.
            presentation.SetSelection(0);
            var menu = Object.FindObjectOfType<PresentationMenu>();
            // The button is found by its label, just as in the layers test.
            menu.GetComponentsInChildren<PresentationMenuButton>().Single(b => b.GetComponentInChildren<TMPro.TextMeshProUGUI>().text == "Procedures").onClick.Invoke();
            var dropdown = Object.FindObjectOfType<ProceduresDropdown>();
            var list = Object.FindObjectOfType<BookmarkList>();
            var procedures = Object.FindObjectOfType<ProceduresPlayer>();

            // Entry 1 is the new procedure; entry 0 stands for none, as the end of the test shows
            // when the list empties and the clip clears.
            dropdown.Dropdown.value = 1;

            Assert.Same(procedure, procedures.Clip);
            // There is one bookmark per task.
            Assert.Equal(2, list.Count);
            // Bookmarks are keyed by the task's instance id.
            var fit = list.GetItem(procedure[1].GetInstanceID());
            Assert.Equal("Fit the pump", fit.NameText.text);
            Assert.NotNull(fit.IconImage.texture);
            // Choosing a procedure opens it at its first step.
            Assert.Equal("Open", procedures.CurrentStep.name);

            // Clicking a task's bookmark seeks the player to that task's first step.
            fit.GetComponent<Button>().onClick.Invoke();
            Assert.Equal("Insert", procedures.CurrentStep.name);

            dropdown.Dropdown.value = 0;
            Assert.Equal(0, list.Count);
            Assert.Null(procedures.Clip);
        }
    }
}
