/*
 * Runs the lobby's cloud project library against a ProjectStorageService that each test instance
 * starts at ServiceUrl + "/v1/storage", storing under DataPath and disposed before the base
 * fixture. OpenLobby starts the License scene and gives the RestAPI a bearer token. It then
 * registers a Lobby scene builder that wires an XRCachedProjectLibrary through a
 * SceneLibraryInstaller and pumps frames until the library has its repositories. Service resolves
 * the repository service from that scene's container. Await pumps frames until a UniTask ends.
 * MakeProject writes project zips with a fixed meta, and the tests upload, list, download, delete
 * and cancel against them.
 */
using System;
using System.IO;
using System.Linq;
using Cysharp.Threading.Tasks;
using ELNERA.BaseUnity;
using ELNERA.BaseVR;
using ELNERA.Utilities;
using ELNERA.Localization;
using ELNERA.XRPlatform;
using ELNERA.XRProjBase;
using Ionic.Zip;
using Newtonsoft.Json;
using Photon.Pun;
using ProjectStorage;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.XR.ARFoundation;
using Xunit;
using XRProj.Project;
using Zenject;

namespace ELNERA.Tests
{
    /// <summary>
    /// The lobby's cloud library against the project storage's replacement, started on the port of
    /// the licence service's stand-in at its storage path, as the host starts it. Nobody can sign
    /// in, so each test gives the REST client a token itself.
    /// </summary>
    public class ProjectStorageTests : LicenseSceneTest
    {
        /// <summary>
        /// A fixed modification time written into every meta, so the listed DateModified can be
        /// compared exactly.
        /// </summary>
        private static readonly DateTime Saved = new DateTime(2024, 5, 6, 7, 8, 9);
        private readonly ProjectStorageService _storage;

        public ProjectStorageTests()
        {
            // xUnit creates a new class instance for each test, so each test gets its own storage
            // service, and Dispose closes it.
            _storage = new ProjectStorageService(ServiceUrl + "/v1/storage", Path.Combine(DataPath, "storage"));
        }

        public override void Dispose()
        {
            // The storage is closed before the base fixture is torn down.
            _storage.Dispose();
            base.Dispose();
        }

        /// <summary>A project file as the editor saves it (meta and preview), with an entry of the given size.</summary>
        private static PhysicalXRFileProject MakeProject(string path, string id, string name, int padding = 0)
        {
            using (var zip = new ZipFile())
            {
                zip.AddEntry(XRFileProject.PROJ_META_ENTRY, JsonConvert.SerializeObject(new XRProjectMeta { Id = id, Name = name, DateModified = Saved }));
                zip.AddEntry(XRFileProject.PROJ_PREVIEW_ENTRY, new Texture2D(4, 2).EncodeToPNG());
                // Seeded with 1, so the padding is the same on every run; stored without
                // compression, so the file grows by about the padding length (16 << 20 =
                // 16,777,216 bytes in the cancel test).
                var bytes = new byte[padding];
                new System.Random(1).NextBytes(bytes);
                // The padding entry is added even when padding is 0, as an empty entry.
                zip.AddEntry("Assets/padding", bytes).CompressionLevel = Ionic.Zlib.CompressionLevel.None;
                zip.Save(path);
            }

            return new PhysicalXRFileProject(path);
        }

        /// <summary>The License scene's application with a token given to its REST client, then the Lobby scene's library.</summary>
        private XRCachedProjectLibrary OpenLobby()
        {
            StartScene();
            // The token is set straight on the application's RestAPI; the property name AcessToken
            // is used as it stands.
            ProjectContext.Instance.Container.Resolve<RestAPI>().SetAccessToken(new AccessTokenData { AcessToken = "test-token", TokenType = "Bearer" });
            XRCachedProjectLibrary library = null;
            // The callback builds the Lobby scene's objects when App loads that scene, and sets
            // the captured library.
            SceneManager.RegisterScene((int)XRAppScene.Lobby, XRAppScene.Lobby.ToString(), () =>
            {
                var context = new GameObject("SceneContext");
                // Both objects stay inactive until wired. The context is activated before the
                // library's object, so the library wakes only after the installer has been given
                // to the context.
                context.SetActive(false);
                var sceneContext = context.AddComponent<SceneContext>();
                var installer = context.AddComponent<SceneLibraryInstaller>();
                var go = new GameObject("ProjectLibrary");
                go.SetActive(false);
                library = go.AddComponent<XRCachedProjectLibrary>();
                SetField(installer, "_library", library);
                sceneContext.Installers = new MonoInstaller[] { installer };
                context.SetActive(true);
                go.SetActive(true);
            });
            App.LoadScene(XRAppScene.Lobby);
            // Pump returns false if the condition is not met in time, which fails the test rather
            // than returning a library without repositories.
            Assert.True(Pump(() => library != null && library.Repositories != null));
            return library;
        }

        /// <summary>
        /// Resolved again on every use, from the first SceneContext found, which is the Lobby's.
        /// </summary>
        private static IXRProjectRepositoryService Service =>
            UnityEngine.Object.FindObjectOfType<SceneContext>().Container.Resolve<IXRProjectRepositoryService>();

        /// <summary>
        /// The UniTask becomes a Task, frames are pumped until it completes, and GetResult then
        /// rethrows any exception the task ended with.
        /// </summary>
        private static T Await<T>(UniTask<T> task)
        {
            var t = task.AsTask();
            Assert.True(Pump(() => t.IsCompleted));
            return t.GetAwaiter().GetResult();
        }

        private static void Await(UniTask task)
        {
            var t = task.AsTask();
            Assert.True(Pump(() => t.IsCompleted));
            t.GetAwaiter().GetResult();
        }

        [Fact]
        public void AProjectMadeHereIsUploadedListedDownloadedIntoTheCachedLibraryAndDeleted()
        {
            _storage.AddStorage("team", "Team");
            var library = OpenLobby();
            // The one storage added above comes back with Full access.
            Assert.Equal(new[] { ("team", "Team", StorageAccessLevel.Full) }, library.Repositories.Select(r => (r.Id, r.Name, r.AccessLevel)));
            var made = MakeProject(Path.Combine(DataPath, "made.xrf"), "p1", "Pump station");
            var content = File.ReadAllBytes(made.Path);

            Await(Service.UploadProject("team", made, content));

            var page = Await(Service.ListProjects("team"));
            var meta = Assert.Single(page.Files);
            // Id, name and date come from the meta entry; the size equals the uploaded file's byte
            // count.
            Assert.Equal(("p1", "Pump station", "xrf", Saved, (long)content.Length), (meta.Id, meta.Name, meta.Extension, meta.DateModified, meta.Size));
            // One file gives Total 1 and Pages 1, with Page numbered from 0.
            Assert.Equal((1, 0, 1), (page.Total, page.Page, page.Pages));
            // Width 4 is the width of MakeProject's 4×2 preview texture.
            Assert.Equal(4, Await(Service.DownloadPreview("team", "p1")).width);

            // The library lists the storage it is given, then downloads into its folder.
            library.SelectedRepository = "team";
            Assert.True(Pump(() => library["p1"] != null));
            var item = library["p1"];
            // Listed in the cloud but not yet downloaded: cloud UpToDate, local None.
            Assert.Equal((XRFileStatus.UpToDate, XRFileStatus.None), (item.CloudStatus, item.LocalStatus));
            library.Download("p1");
            Assert.True(Pump(() => library.TryGetFile("p1", out _)));
            Assert.Null(item.OnGoingOperation);
            // The cached copy is named by the project id plus ".xrf" in the local Scenes folder,
            // and must be byte-identical to the upload.
            var cached = Path.Combine(FileUtils.GetLocalFolder("Scenes"), "p1.xrf");
            Assert.Equal(content, File.ReadAllBytes(cached));
            Assert.Equal("Pump station", new PhysicalXRFileProject(cached).Name);
            Assert.Equal(XRFileStatus.UpToDate, item.LocalStatus);

            // Deleted from the storage behind the library's back: its download ends in the error dialog.
            Await(Service.DeleteProject("team", "p1"));
            library.Download("p1");
            // The failed download shows the localized NotFound text in the dialog, and the cached
            // file is left unchanged.
            var notFound = "{Text.Rest.Error.NotFound}".GetLocalizedText();
            Assert.True(Pump(() => Dialog.Content == notFound));
            Assert.Equal(content, File.ReadAllBytes(cached));

            library.Refresh();
            // After the refresh the item loses its server meta but keeps its local copy, with no
            // operation left running.
            Assert.True(Pump(() => item.ServerMeta == null));
            Assert.Empty(Await(Service.ListProjects("team")).Files);
            Assert.Equal(XRFileStatus.UpToDate, item.LocalStatus);
            Assert.Null(item.OnGoingOperation);
        }

        [Fact]
        public void ACancelledUploadLeavesNothingInTheStorage()
        {
            _storage.AddStorage("team", "Team");
            OpenLobby();
            // 16 MiB of padding makes the upload long enough to be cancelled while it runs.
            var made = MakeProject(Path.Combine(DataPath, "made.xrf"), "p1", "Pump station", 16 << 20);
            var upload = new XRProjectUploadOperation();

            // The upload operation object is passed so that Cancel on it stops this upload.
            var task = Service.UploadProject("team", made, File.ReadAllBytes(made.Path), null, upload).AsTask();
            upload.Cancel();

            Assert.True(Pump(() => task.IsCompleted));
            // The cancel surfaces as a RestException with ErrorCode "ConnectionError", and the
            // storage lists nothing.
            Assert.Equal("ConnectionError", Assert.Throws<RestException>(() => task.GetAwaiter().GetResult()).ErrorCode);
            Assert.Empty(Await(Service.ListProjects("team")).Files);

            // A cancel before the upload sends nothing.
            Await(Service.UploadProject("team", made, new byte[1], null, upload));
            Assert.Empty(Await(Service.ListProjects("team")).Files);
        }

        [Fact]
        public void WithNoStorageTheLibraryKeepsToItsLocalProjects()
        {
            // The project is written straight into the local Scenes folder before the lobby opens,
            // so the library finds it with no server.
            MakeProject(Path.Combine(FileUtils.GetLocalFolder("Scenes"), "p1.xrf"), "p1", "Boiler");

            var library = OpenLobby();

            Assert.Empty(library.Repositories);
            Assert.Null(library.SelectedRepository);
            // Single fails unless the library enumerates exactly one item.
            var item = Assert.Single(library);
            Assert.Equal(("Boiler", XRFileStatus.UpToDate, XRFileStatus.None), (item.Name, item.LocalStatus, item.CloudStatus));
            // With no repository the library has none selected and reports no write access.
            Assert.False(library.HasWriteAccess);
            // Errors comes from the base fixture; it is empty only if nothing was logged as an
            // error.
            Assert.Empty(Errors);
        }

        [Fact]
        public void TheARPlayerWithNoARDeviceTeleportsAsAScreenPlayer()
        {
            // An offline room makes the local player exist, so the view below is owned locally.
            NetworkingTests.EnterOfflineRoom();
            var go = new GameObject("ARPlayer");
            // The player object stays inactive until its view owner, camera child and Constructor
            // call are in place.
            go.SetActive(false);
            go.AddComponent<PhotonView>().Owner = PhotonNetwork.LocalPlayer;
            var eye = new GameObject("Eye");
            eye.transform.SetParent(go.transform, false);
            var camera = eye.AddComponent<Camera>();
            eye.AddComponent<NavigationCamera>();
            var player = go.AddComponent<ARPlayer>();
            player.Constructor(null, camera);
            go.SetActive(true);

            // The session manager is built for this player and asked for QR-code tracking, with no
            // AR device present.
            IARInitializer initializer = new ARSessionManager();
            player.Manager = initializer.Initialize(player);
            player.Manager.StartAR();
            player.Manager.TrackMode = ARTrackMode.QRCode;

            // With no device the manager stays inactive, and neither its Tracker nor any
            // BaseARTracker is found.
            Assert.False(player.Manager.IsActive);
            Assert.Null(player.Manager.Tracker);
            Assert.Null(player.Manager.FindTracker<BaseARTracker>());
            // A zero-duration teleport to (1, 2, 3); up to 30 frames run until it completes, and
            // the eye must end within 1e-3 of the target.
            var teleport = player.DoTeleport(new Vector3(1, 2, 3), Quaternion.identity, 0f).AsTask();
            Assert.True(StandInEngine.RunUntil(() => teleport.IsCompleted, 30));
            Assert.True(Vector3.Distance(new Vector3(1, 2, 3), eye.transform.position) < 1e-3f);
        }
    }
}
