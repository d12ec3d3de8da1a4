using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.BaseVR;
using ELNERA.XRPlatform;
using ELNERA.XRProj;
using ELNERA.XRProjBase;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using XRProj.Project;
using Zenject;
using Object = UnityEngine.Object;
using PresentationScene = ELNERA.XRPlatform.PresentationScene;

namespace ELNERA.Tests
{
    /// <summary>The VR player as the host's Presentation scene spawns it, started from the Lobby's editor (no headset: its controllers read what the test gives them).</summary>
    public class VRPlayerTests : EditorSceneTest
    {
        [Fact]
        public void TheSceneLibrarysVRPreviewSpawnsTheVRPlayerAtHomeWhereItsControllersTeleportItAndOpenItsMenu()
        {
            StartScene();
            SceneTests.WriteProject(FileUtils.GetLocalFolder("Scenes"), "plant", "Plant");
            OpenEditor();
            var item = View<SceneLibraryView>().GetComponentsInChildren<SceneFileItem>(true).Single(i => i.Data?.Name == "Plant");
            item.transform.GetComponentsInChildren<Button>(true).Single(b => b.name == "Menu").onClick.Invoke();
            ContextMenuPanel.Instance.ItemList.Items["VRPreview"].GetComponent<Button>().onClick.Invoke();

            Assert.True(Pump(() => PlayerController.Owner != null, 30));
            var player = Assert.IsType<VRPlayer>(PlayerController.Owner);
            var home = Object.FindObjectOfType<PresentationScene>().ActiveScene.Home.GetPosition();
            Assert.True(Pump(() => Vector3.Distance(Flat(player.EyeTransform.position), Flat(home)) < 1e-3f, 5));

            // The right controller held level at 1.5 m: its radial menu picks the teleporter (the first
            // item, to the right), whose action button aims the arc while held and teleports on release.
            var floor = new GameObject("Floor");
            floor.transform.position = home + Vector3.down * 0.5f;
            floor.AddComponent<BoxCollider>().size = new Vector3(20, 1, 20);
            StandInInput.SetAction("Right/PositionPose", new Vector3(0, 1.5f, 0));
            StandInInput.SetAction("Right/RotationPose", Quaternion.identity);
            Vector3? target = null;
            player.TeleporterR.OnTeleport += p => target = p;
            foreach (var (action, value) in new (string, object)[] { ("ThumbstickButton", 1f), ("ThumbstickAxis", Vector2.right), ("ThumbstickButton", 0f), ("ActionButton", 1f), ("ActionButton", 0f) })
            {
                StandInInput.SetAction("Right/" + action, value);
                StandInEngine.Run(3);
            }

            Assert.Equal("teleporter", player.RightController.GetComponentInChildren<ToolManager>().ActiveTool.Id);
            Assert.NotNull(target);
            Assert.True(Vector3.Distance(Flat(target.Value), Flat(home)) > 0.5f);
            Assert.True(Pump(() => Vector3.Distance(Flat(player.EyeTransform.position), Flat(target.Value)) < 1e-3f, 5));
            // The left controller's menu button opens the user menu, and a second press closes it.
            Assert.False(player.UserMenu.gameObject.activeSelf);
            foreach (var open in new[] { true, false })
            {
                StandInInput.SetAction("Left/MenuButton", 1f);
                StandInEngine.Run(2);
                StandInInput.SetAction("Left/MenuButton", 0f);
                StandInEngine.Run(2);
                Assert.Equal(open, player.UserMenu.gameObject.activeSelf);
            }
            // Nothing failed on the way but the storage's refusal (nobody is signed in).
            Assert.All(Errors, e => Assert.Equal("RestException: UserNotLoggedIn", e));
        }

        private static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0, v.z);
    }

    /// <summary>
    /// The presentation's frame camera, which the hotspot and frame-target clips move: in the host's
    /// Presentation scene, it moves the local player.
    /// </summary>
    public class FrameCameraTests : LicenseSceneTest
    {
        [Fact]
        public void AnAnimationsHotspotClipTakesThePlayerToTheHotspotAndItsFrameTargetClipFramesTheTarget()
        {
            StartScene();
            ProjectContext.Instance.Container.Resolve<PresentationLoader>().LoadProject(
                new PhysicalXRFileProject(SceneTests.WriteProject(DataPath, "plant", "Plant")), JoinPresentationOptions.Offline, false);
            Assert.True(Pump(() => PlayerController.Owner != null, 30));
            var scene = Object.FindObjectOfType<PresentationScene>().ActiveScene;
            var eye = PlayerController.Owner.EyeTransform;
            Assert.True(Pump(() => Vector3.Distance(eye.position, scene.Home.GetPosition()) < 1e-3f, 5));
            var spot = scene.AddLibraryObject<Hotspot>();
            spot.transform.position = new Vector3(4, 0, 2);
            var animation = XRAnimation.Create("Tour");
            var hotspotTrack = animation.Add<HotspotTrack>();
            hotspotTrack.Target = spot;
            // Spaced: the room's other players would follow; the local player is the only one here.
            hotspotTrack.AddClip(0f, 0.5f).Spaced = true;
            var frameTrack = animation.Add<FrameTargetTrack>();
            frameTrack.Target = scene;
            var frame = frameTrack.AddClip(1f, 0.5f);
            frame.RelativePosition = new Vector3(0, 5, -5);
            frame.RelativeDirection = new Vector3(0, -1, 1).normalized;
            var player = SceneContainer.Resolve<AnimationPlayer>();

            player.Open(animation);
            player.Play();

            Assert.True(Pump(() => Vector3.Distance(eye.position, new Vector3(4, 0, 2)) < 1e-3f, 5));
            Assert.True(Pump(() => Vector3.Distance(eye.position, new Vector3(0, 5, -5)) < 1e-3f, 5));
            Assert.True(Vector3.Angle(eye.forward, frame.RelativeDirection) < 0.1f);
            player.Close();
            Assert.Null(player.Clip);
            Assert.All(Errors, e => Assert.Equal("RestException: UserNotLoggedIn", e));
        }
    }
}
