using System;
using System.IO;
using System.Linq;
using System.Text;
using ELNERA.BaseUnity;
using ELNERA.BaseVR;
using ELNERA.XRPlatform;
using ELNERA.XRProj;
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
    /// The scenes behind the licence as the host builds them, loaded as the application loads them
    /// after an activation (nothing activates one here).
    /// </summary>
    public class SceneTests : LicenseSceneTest
    {
        /// <summary>An .xrf as the editor saves a new project: a scene made empty, with its cut plane and its home hotspot.</summary>
        internal static string WriteProject(string folder, string id, string name)
        {
            var scene = XRSceneEditorUtils.CreateEmptyScene(name);
            var json = new Serializer().Serialize(scene.gameObject, out _);
            Object.DestroyImmediate(scene.gameObject);
            var path = Path.Combine(folder, id + ".xrf");
            using var zip = new ZipFile();
            zip.AddEntry(XRFileProject.PROJ_META_ENTRY, JsonConvert.SerializeObject(new XRProjectMeta { Id = id, Name = name, DateModified = DateTime.Now }));
            zip.AddEntry(XRFileProject.PROJ_PREVIEW_ENTRY, new Texture2D(2, 2).EncodeToPNG());
            var meta = new AssetMetadata(id, name + ".xrs") { SerializedVersion = AssetUtils.GetImporterVersion(typeof(XRSceneImporter)) };
            zip.AddEntry($"Assets/{id}_{name}.xrs", Encoding.UTF8.GetBytes(json));
            zip.AddEntry($"Assets/{id}_{name}.xrs.meta", JsonConvert.SerializeObject(meta));
            zip.Save(path);
            return path;
        }

        private void Load(XRAppScene scene)
        {
            App.LoadScene(scene);
            Assert.True(Pump(() => App.Scene == scene));
        }

        /// <summary>
        /// Nothing in the scenes fails as they start: the only errors are the storage's refusal
        /// (nobody is signed in) and terms missing from the localization data.
        /// </summary>
        private void AssertNoOtherErrors()
        {
            Assert.All(Errors, e => Assert.True(e == "RestException: UserNotLoggedIn" || e.StartsWith("[ELNERA Localizer]"), e));
        }

        [Fact]
        public void TheLobbyLoadsWithItsInstallersAndListsTheProjectsOfTheScenesFolder()
        {
            StartScene();
            WriteProject(FileUtils.GetLocalFolder("Scenes"), "plant", "Plant");

            Load(XRAppScene.Lobby);

            var library = Object.FindObjectOfType<XRCachedProjectLibrary>();
            Assert.Same(library, SceneContainer.Resolve<IXRProjectLibrary>());
            Assert.NotNull(SceneContainer.Resolve<IXRProjectRepositoryService>());
            Assert.Equal("Plant", library["plant"].Name);
            Assert.True(library.TryGetFile("plant", out var file));
            Assert.Equal("Plant", file.Name);
            Assert.NotNull(Camera.main);
            AssertNoOtherErrors();
        }

        [Fact]
        public void APresentationLoadsAProjectOfflineSpawnsThePlayerAtHomeAndItsMenuExitsToTheLobbyFromWhereItStartsAgain()
        {
            StartScene();
            var project = new PhysicalXRFileProject(WriteProject(DataPath, "plant", "Plant"));
            var loader = ProjectContext.Instance.Container.Resolve<PresentationLoader>();

            // The extra data tells the player's resolver whether a headset is in use.
            loader.LoadProject(project, JoinPresentationOptions.Offline, false);

            Assert.True(Pump(() => PlayerController.Owner != null, 30));
            var presentation = Object.FindObjectOfType<PresentationScene>();
            Assert.True(presentation.Initialized);
            Assert.Equal("Plant", presentation.ActiveScene.name);
            var player = Assert.IsType<ScreenPlayer>(PlayerController.Owner);
            // Its own context gave the player its eye and head before it woke.
            Assert.Same(player.GetComponentInChildren<PlayerHead>(), player.Head);
            Assert.Same(player.Eye, Camera.main);
            var home = presentation.ActiveScene.Home.GetPosition();
            Assert.True(Pump(() => Vector3.Distance(Flat(player.EyeTransform.position), Flat(home)) < 1e-3f, 5));
            // The menu's sections show the scene: its locations and its layers.
            Assert.Equal(1, Object.FindObjectOfType<HotspotList>(true).Count);
            var layers = presentation.ActiveScene.LayerManager.Layers.Select(layer => layer.Id).ToArray();
            Assert.NotEmpty(layers);
            Assert.Equal(layers, Object.FindObjectOfType<PresentationLayersListView>(true).Items.Keys);

            Object.FindObjectOfType<PresentationMenu>().transform.Find("ExitButton").GetComponent<Button>().onClick.Invoke();

            Assert.True(Pump(() => App.Scene == XRAppScene.Lobby && !Loading.IsVisible, 30));
            Assert.Null(loader.ActiveProject);
            Assert.False(PhotonNetwork.InRoom);
            Assert.True(PlayerController.Owner == null);

            // The first scene's presentation, destroyed, no longer hears the loader.
            loader.LoadProject(project, JoinPresentationOptions.Offline, false);
            Assert.True(Pump(() => PlayerController.Owner != null, 30));
            Assert.True(Object.FindObjectOfType<PresentationScene>().Initialized);
            AssertNoOtherErrors();
        }

        [Fact]
        public void TheSceneLoaderOpensTheMeetingByNameAndSpawnsTheNamedPlayerAtItsHome()
        {
            StartScene();
            NetworkingTests.EnterOfflineRoom();

            ProjectContext.Instance.Container.Resolve<SceneLoaderService>().Load(ELNERA.Host.PresentationScenes.Meeting, false, "Ana");
            Assert.True(Pump(() => GameObject.FindGameObjectWithTag("Home") != null));
            GameObject.FindGameObjectWithTag("Home").transform.position = new Vector3(2, 0, 3);

            Assert.True(Pump(() => PlayerController.Owner != null));
            Assert.IsType<ScreenPlayer>(PlayerController.Owner);
            Assert.Equal("Ana", PlayerController.Owner.UserName);
            Assert.True(Pump(() => Vector3.Distance(Flat(PlayerController.Owner.EyeTransform.position), new Vector3(2, 0, 3)) < 1e-3f, 5));
        }

        private static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0, v.z);
    }
}
