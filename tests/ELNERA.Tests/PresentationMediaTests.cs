/*
 * Drives shared-screen media in the Presentation scene with a project loaded offline. A saved
 * project's exposed picture is picked from the media panel, and the snapshot tool takes a snapshot
 * that a newly instantiated player also lists. A PDF written to streaming assets is paged and
 * zoomed through the VR player's media tab, and a placeholder video plays to its end. Each test
 * first presents a project through PresentProjectWithPicture or OpenVRPlayersTab, then acts on UI
 * components and checks the CanvasScreen's media source, id and current playback.
 */
using System.IO;
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.BaseVR;
using ELNERA.XRPlatform;
using ELNERA.XRProj;
using ELNERA.XRProjBase;
using Photon.Pun;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace ELNERA.Tests
{
    /// <summary>
    /// The shared screen's media in the host's Presentation scene, with a project loaded offline:
    /// the presentation's media panel, the snapshots, and the VR player's media tabs with the
    /// panels' playback controls.
    /// </summary>
    public class PresentationMediaTests : LicenseSceneTest
    {
        /// <summary>A project whose scene holds an exposed picture, saved as the editor saves it, then presented offline.</summary>
        private void PresentProjectWithPicture()
        {
            StartScene();
            // A 4 x 2 texture, so a displayed width of 4 later identifies this picture on the
            // screen.
            var texture = new Texture2D(4, 2);
            var photo = MediaAsset.Create<ImageAsset>(texture, "photo-1", "photo.png");
            var scene = XRSceneEditorUtils.CreateEmptyScene("Plant");
            var plane = MediaObject.Create<ImageMediaObject>(photo);
            // Exposed is set so the picture appears in the media panel as a thumbnail with the
            // asset id "photo-1".
            plane.Exposed = true;
            plane.transform.SetParent(scene.transform, false);
            var project = new PhysicalXRFileProject { Path = Path.Combine(DataPath, "plant.xrf"), Name = "Plant" };
            var editor = new XRProjectEditor(project);
            // The scene asset, the picture's PNG bytes and the scene's saved content all go into
            // the editor before saving. The save is asynchronous, so frames are pumped until its
            // task completes.
            XRSceneEditorUtils.CreateAndAddSceneAsset(scene, editor);
            editor.AddAsset(photo, texture.EncodeToPNG());
            var save = scene.Save();
            editor.UpdateAssetFile(project.Id, save.Content, save.Dependencies);
            var saving = editor.SaveProjectAsync().AsTask();
            Assert.True(Pump(() => saving.IsCompleted));
            // The editing copy of the scene is destroyed so FindObjectOfType later finds only the
            // loaded presentation's objects.
            Object.DestroyImmediate(scene.gameObject);

            var loader = ProjectContext.Instance.Container.Resolve<PresentationLoader>();
            // Loads a fresh project object from the saved path, so what is presented is the file
            // as written; here the last argument is false, while OpenVRPlayersTab passes true and
            // then gets a VRPlayer as owner.
            loader.LoadProject(new PhysicalXRFileProject(project.Path), JoinPresentationOptions.Offline, false);
            Assert.True(Pump(() => PlayerController.Owner != null, 30));
            StandInEngine.Run(2);
        }

        [Fact]
        public void APictureOfTheProjectPickedInTheMediaPanelShowsOnTheSharedScreen()
        {
            PresentProjectWithPicture();
            var screen = Object.FindObjectOfType<CanvasScreen>();
            // The Media button is found by its label text, and invoking it opens the
            // presentation's media panel.
            Object.FindObjectOfType<PresentationMenu>().GetComponentsInChildren<PresentationMenuButton>()
                .Single(b => b.GetComponentInChildren<TMPro.TextMeshProUGUI>().text == "Media").onClick.Invoke();
            var thumb = Object.FindObjectOfType<PresentationMediaPanel>().GetComponentsInChildren<MediaThumbnail>().Single(t => t.Id == "photo-1");

            thumb.RadioBtn.OnPointerClick(null);

            Assert.True(screen.IsVisible);
            Assert.Equal(("Presentation", "photo-1"), (screen.CurrentMediaSource, screen.CurrentMediaId));
            var playback = Assert.IsType<ImagePlayback>(screen.Player.CurrentPlayback);
            // A texture width of 4 shows the screen decoded this project's picture; the picked
            // radio button also stays selected.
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

            // With the snapshot tool active, one action-button click takes exactly one snapshot,
            // which also becomes the screen's current media.
            PlayerMenuTests.Click("Right/ActionButton");

            var list = player.GetComponentInChildren<SnapshotListView>(true);
            var snapshot = Assert.Single(list);
            Assert.Equal((SnapshotMediaSource.ID, snapshot.Id), (screen.CurrentMediaSource, screen.CurrentMediaId));
            Assert.Same(snapshot.Data, Assert.IsType<ImagePlayback>(screen.Player.CurrentPlayback).ImageDisplay.texture);
            // A player who joins now lists the snapshot that is already there.
            var joined = PhotonNetwork.Instantiate(player.name.Replace("(Clone)", ""), Vector3.zero, Quaternion.identity).GetComponentInChildren<SnapshotListView>(true);
            Assert.Equal(snapshot.Id, Assert.Single(joined).Id);
            // Deleting from one list empties both the local list and the joined player's list.
            snapshot.DeleteButton.onClick.Invoke();
            Assert.Empty(list);
            Assert.Empty(joined);
        }

        /// <summary>A project presented offline with the VR player, as the Lobby's VRPreview presents it; its user menu opened on the given tab.</summary>
        private UserMenuTab OpenVRPlayersTab(string title)
        {
            StartScene();
            ProjectContext.Instance.Container.Resolve<PresentationLoader>().LoadProject(
                new PhysicalXRFileProject(SceneTests.WriteProject(DataPath, "plant", "Plant")), JoinPresentationOptions.Offline, true);
            Assert.True(Pump(() => PlayerController.Owner != null, 30));
            var menu = Assert.IsType<VRPlayer>(PlayerController.Owner).UserMenu;
            PlayerMenuTests.Click("Left/MenuButton");
            var tab = menu.Tabs.Single(t => t.Title == title);
            tab.Select();
            return tab;
        }

        private static void Pick(UserMenuTab tab, string id) =>
            tab.Panel.GetComponentsInChildren<MediaThumbnail>().Single(t => t.Id == id).RadioBtn.OnPointerClick(null);

        /// <summary>
        /// Unlike Pick, which passes a null event, these buttons get a PointerEventData built on
        /// the current EventSystem.
        /// </summary>
        private static void Click(Component control, string button) =>
            control.transform.Find(button).GetComponent<Button>().OnPointerClick(new PointerEventData(EventSystem.current));

        /// <summary>
        /// Reads the control's page label, "current / total" counted from 1, whereas playback.Page
        /// counts from 0: Page 1 shows "2 / 2".
        /// </summary>
        private static string PagesText(Component control) => control.transform.Find("Pages").GetComponent<TMPro.TextMeshProUGUI>().text;

        [Fact]
        public void APdfPickedInTheVRPlayersMediaTabTurnsAndZoomsThroughThePanelsControlsWhichAPicturePickedAfterHides()
        {
            // Both files go into streaming assets before the scene starts, so the Media tab lists
            // them by file name; the finally block deletes them even when an assert fails.
            var pdf = Path.Combine(Application.streamingAssetsPath, "manual.pdf");
            var png = Path.Combine(Application.streamingAssetsPath, "photo.png");
            var builder = new UglyToad.PdfPig.Writer.PdfDocumentBuilder();
            // Pages of different sizes (200 x 300 and 400 x 100) let the rendered texture's
            // dimensions show which page is on screen.
            builder.AddPage(200, 300);
            builder.AddPage(400, 100);
            File.WriteAllBytes(pdf, builder.Build());
            File.WriteAllBytes(png, new Texture2D(4, 2).EncodeToPNG());
            try
            {
                var tab = OpenVRPlayersTab("Media");
                Assert.Single(tab.Panel.GetComponentsInChildren<MediaThumbnail>(), t => t.Id == "manual.pdf");

                Pick(tab, "manual.pdf");

                var screen = Object.FindObjectOfType<CanvasScreen>();
                Assert.Equal(("StreamingAssets", "manual.pdf"), (screen.CurrentMediaSource, screen.CurrentMediaId));
                var playback = Assert.IsType<PDFMediaPlayback>(screen.Player.CurrentPlayback);
                var pages = tab.Panel.GetComponentInChildren<PageablePlaybackControl>();
                var zoom = tab.Panel.GetComponentInChildren<ZoomablePlaybackControl>();
                Assert.Equal("1 / 2", PagesText(pages));

                // Next turns to the second page (400 x 100), which the screen renders; the desktop menu's panel follows.
                Click(pages, "Next");
                Assert.Equal((1, "2 / 2"), (playback.Page, PagesText(pages)));
                Assert.Equal((400, 100), (playback.ImageDisplay.texture.width, playback.ImageDisplay.texture.height));
                Assert.Equal("2 / 2", PagesText(Object.FindObjectOfType<PresentationMediaPanel>(true).GetComponentInChildren<PageablePlaybackControl>(true)));
                // Next on the last page does not wrap: Page stays 1.
                Click(pages, "Next");
                Assert.Equal(1, playback.Page);
                Click(pages, "Previous");
                Assert.Equal((0, "1 / 2"), (playback.Page, PagesText(pages)));

                // The slider zooms the page, rendered at twice its size once the render timer has passed.
                zoom.GetComponentInChildren<Slider>().value = 2f;
                Assert.Equal(2f, playback.Zoom);
                StandInEngine.Run(40);
                Assert.Equal((400, 600), (playback.ImageDisplay.texture.width, playback.ImageDisplay.texture.height));

                // On its last page, a picture picked hides the controls; the PDF picked again starts at its first page, whose Next turns.
                Click(pages, "Next");
                Pick(tab, "photo.png");
                Assert.IsType<ImagePlayback>(screen.Player.CurrentPlayback);
                Assert.False(pages.gameObject.activeSelf || zoom.gameObject.activeSelf);
                Pick(tab, "manual.pdf");
                Assert.Equal("1 / 2", PagesText(pages));
                Click(pages, "Next");
                Assert.Equal((1, "2 / 2"), (playback.Page, PagesText(pages)));
                StandInEngine.Run(2);
                Assert.Empty(Errors);
            }
            finally
            {
                File.Delete(pdf);
                File.Delete(png);
            }
        }

        [Fact]
        public void ThePlaceholderVideoPickedInTheVRPlayersVideosTabPlaysOnTheSharedScreenUntilItEnds()
        {
            var tab = OpenVRPlayersTab("Videos");

            Pick(tab, "Placeholder");

            var screen = Object.FindObjectOfType<CanvasScreen>();
            Assert.Equal(("Videos", "Placeholder"), (screen.CurrentMediaSource, screen.CurrentMediaId));
            var video = Assert.IsType<NetworkedVideoPlayback>(screen.Player.CurrentPlayback);
            // The placeholder video reports a 2-second duration. It is still playing after 60
            // frames and stopped, with Time at its 2-second end, after 130 in total.
            Assert.Equal((PlayState.Playing, 2f), (video.State, video.Duration));
            StandInEngine.Run(60);
            Assert.Equal(PlayState.Playing, video.State);
            StandInEngine.Run(70);
            Assert.Equal((PlayState.Stopped, 2f), (video.State, video.Time));
            Assert.Empty(Errors);
        }
    }
}
