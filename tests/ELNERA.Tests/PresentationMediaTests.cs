using System.IO;
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.BaseVR;
using ELNERA.XRPlatform;
using ELNERA.XRProj;
using ELNERA.XRProjBase;
using UnityEngine;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace ELNERA.Tests
{
    /// <summary>
    /// The shared screen's media in the host's Presentation scene, with a project loaded offline:
    /// the presentation's media panel and the snapshots.
    /// </summary>
    public class PresentationMediaTests : LicenseSceneTest
    {
        /// <summary>A project whose scene holds an exposed picture, saved as the editor saves it, then presented offline.</summary>
        private void PresentProjectWithPicture()
        {
            StartScene();
            var texture = new Texture2D(4, 2);
            var photo = MediaAsset.Create<ImageAsset>(texture, "photo-1", "photo.png");
            var scene = XRSceneEditorUtils.CreateEmptyScene("Plant");
            var plane = MediaObject.Create<ImageMediaObject>(photo);
            plane.Exposed = true;
            plane.transform.SetParent(scene.transform, false);
            var project = new PhysicalXRFileProject { Path = Path.Combine(DataPath, "plant.xrf"), Name = "Plant" };
            var editor = new XRProjectEditor(project);
            XRSceneEditorUtils.CreateAndAddSceneAsset(scene, editor);
            editor.AddAsset(photo, texture.EncodeToPNG());
            var save = scene.Save();
            editor.UpdateAssetFile(project.Id, save.Content, save.Dependencies);
            var saving = editor.SaveProjectAsync().AsTask();
            Assert.True(Pump(() => saving.IsCompleted));
            Object.DestroyImmediate(scene.gameObject);

            var loader = ProjectContext.Instance.Container.Resolve<PresentationLoader>();
            loader.LoadProject(new PhysicalXRFileProject(project.Path), JoinPresentationOptions.Offline, false);
            Assert.True(Pump(() => PlayerController.Owner != null, 30));
            StandInEngine.Run(2);
        }

        [Fact]
        public void APictureOfTheProjectPickedInTheMediaPanelShowsOnTheSharedScreen()
        {
            PresentProjectWithPicture();
            var screen = Object.FindObjectOfType<CanvasScreen>();
            Object.FindObjectOfType<PresentationMenu>().GetComponentsInChildren<PresentationMenuButton>()
                .Single(b => b.GetComponentInChildren<TMPro.TextMeshProUGUI>().text == "Media").onClick.Invoke();
            var thumb = Object.FindObjectOfType<PresentationMediaPanel>().GetComponentsInChildren<MediaThumbnail>().Single(t => t.Id == "photo-1");

            thumb.RadioBtn.OnPointerClick(null);

            Assert.True(screen.IsVisible);
            Assert.Equal(("Presentation", "photo-1"), (screen.CurrentMediaSource, screen.CurrentMediaId));
            var playback = Assert.IsType<ImagePlayback>(screen.Player.CurrentPlayback);
            Assert.Equal(4, playback.ImageDisplay.texture.width);
            Assert.True(thumb.RadioBtn.IsSelected);
        }

        [Fact]
        public void TheSnapshotToolPickedInTheDesktopMenuTakesASnapshotThatIsListedAndShown()
        {
            PresentProjectWithPicture();
            var player = PlayerController.Owner;
            var screen = Object.FindObjectOfType<CanvasScreen>();
            PlayerMenuTests.PickTool(player, "snapshot");

            PlayerMenuTests.Click("Right/ActionButton");

            var list = player.GetComponentInChildren<SnapshotListView>(true);
            var snapshot = Assert.Single(list);
            Assert.Equal((SnapshotMediaSource.ID, snapshot.Id), (screen.CurrentMediaSource, screen.CurrentMediaId));
            Assert.Same(snapshot.Data, Assert.IsType<ImagePlayback>(screen.Player.CurrentPlayback).ImageDisplay.texture);
            snapshot.DeleteButton.onClick.Invoke();
            Assert.Empty(list);
        }

        [Fact]
        public void TheVRPlayersMediaTabListsAPdfOfTheStreamingAssetsOnceAndShowsItOnTheSharedScreen()
        {
            var pdf = Path.Combine(Application.streamingAssetsPath, "manual.pdf");
            var builder = new UglyToad.PdfPig.Writer.PdfDocumentBuilder();
            builder.AddPage(200, 300);
            builder.AddPage(400, 100);
            File.WriteAllBytes(pdf, builder.Build());
            try
            {
                StartScene();
                ProjectContext.Instance.Container.Resolve<PresentationLoader>().LoadProject(
                    new PhysicalXRFileProject(SceneTests.WriteProject(DataPath, "plant", "Plant")), JoinPresentationOptions.Offline, true);
                Assert.True(Pump(() => PlayerController.Owner != null, 30));
                var menu = Assert.IsType<VRPlayer>(PlayerController.Owner).UserMenu;
                PlayerMenuTests.Click("Left/MenuButton");
                var tab = Assert.Single(menu.Tabs);
                tab.Select();

                Assert.Single(tab.Panel.GetComponentsInChildren<MediaThumbnail>()).RadioBtn.OnPointerClick(null);

                var screen = Object.FindObjectOfType<CanvasScreen>();
                Assert.Equal(("StreamingAssets", "manual.pdf"), (screen.CurrentMediaSource, screen.CurrentMediaId));
                Assert.Equal(2, Assert.IsType<PDFMediaPlayback>(screen.Player.CurrentPlayback).PageCount);
            }
            finally
            {
                File.Delete(pdf);
            }
        }
    }
}
