using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.BaseVR;
using ELNERA.XRPlatform;
using ELNERA.XRProjBase;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace ELNERA.Tests
{
    /// <summary>
    /// The monitor player's desktop menu and tools in the host's Presentation scene, with a project
    /// loaded offline: its hands' controllers are read through the stand-in's input actions.
    /// </summary>
    public class PlayerMenuTests : LicenseSceneTest
    {
        private PlayerController Present()
        {
            StartScene();
            var loader = ProjectContext.Instance.Container.Resolve<PresentationLoader>();
            loader.LoadProject(new PhysicalXRFileProject(SceneTests.WriteProject(DataPath, "plant", "Plant")), JoinPresentationOptions.Offline, false);
            Assert.True(Pump(() => PlayerController.Owner != null, 30));
            // The eye's move to its first view ends.
            StandInEngine.Run(60);
            return PlayerController.Owner;
        }

        /// <summary>A press and release of a controller's button, a frame each.</summary>
        internal static void Click(string action)
        {
            StandInInput.SetAction(action, 1f);
            StandInEngine.Run(2);
            StandInInput.SetAction(action, 0f);
            StandInEngine.Run(2);
        }

        /// <summary>Opens the user menu (the left hand's menu button), picks the tool's button in the tools panel and closes the menu.</summary>
        internal static void PickTool(PlayerController player, string id)
        {
            var menu = player.GetComponentInChildren<UserMenu>(true);
            Click("Left/MenuButton");
            Assert.True(menu.gameObject.activeSelf);
            menu.GetComponentsInChildren<ToolEnablerUIButton>().Single(b => b.GetComponent<UITooltip>().TooltipText == "{Text.Tool." + id + "}")
                .GetComponent<RadioButton>().OnPointerClick(null);
            Click("Left/MenuButton");
            Assert.False(menu.gameObject.activeSelf);
        }

        [Fact]
        public void ThePaintToolPickedFromTheDesktopMenuDrawsAStrokeAndItsMeasureMeasures()
        {
            var player = Present();
            var canvas = Object.FindObjectOfType<PaintCanvas3D>();
            PickTool(player, "paint3d");

            StandInInput.SetAction("Right/ActionButton", 1f);
            StandInEngine.Run(2);
            for (var i = 1; i <= 3; i++)
            {
                StandInInput.SetAction("Right/PositionPose", new Vector3(0.1f * i, 0, 0));
                StandInEngine.Run(2);
            }
            StandInInput.SetAction("Right/ActionButton", 0f);
            StandInEngine.Run(2);
            var stroke = Assert.IsType<Stroke3D>(Assert.Single(canvas.Objects.Values));
            // The pen's tip, on the right hand, went where the hand went.
            Assert.Equal(4, stroke.PointCount);
            Assert.Equal(0.3f, Vector3.Distance(stroke.Trail.Points[0], stroke.LastPoint), 3);
            Assert.False(stroke.InUse);

            // The paint panel switches the paint tool to its measure: two clicks two metres apart.
            StandInInput.SetAction("Right/PositionPose", Vector3.zero);
            Click("Left/MenuButton");
            player.GetComponentInChildren<Paint3DPanel>().MeasureButton.OnPointerClick(null);
            Click("Left/MenuButton");
            Click("Right/ActionButton");
            StandInInput.SetAction("Right/PositionPose", new Vector3(0, 0, 2));
            StandInEngine.Run(2);
            // The ruler measures as its second end follows the hand.
            var ruler = Object.FindObjectsOfType<Ruler3D>().Single(r => r.CurrentHandle == 1);
            Assert.Equal("2.00m", ruler.GetComponentInChildren<TextMeshPro>().text);
            Click("Right/ActionButton");
            Assert.Same(ruler, canvas.Objects.Values.Single(o => o != stroke));
            Assert.False(ruler.InUse);
        }

        [Fact]
        public void TheMeetingControlPanelListsTheLocalPlayerAndBlocksAudioOnlyForOthers()
        {
            var player = Present();
            var panel = player.GetComponentInChildren<MeetingControlPanel>(true);
            var dropdown = panel.GetComponentInChildren<TMP_Dropdown>();
            var mute = panel.transform.Find("MuteVoice").GetComponent<Toggle>();
            var call = SceneContainer.Resolve<ICallService>();
            Click("Left/MenuButton");

            Assert.Equal(new[] { "All", player.UserName }, dropdown.options.Select(o => o.text));
            // Everyone: the block goes to the other players, not to the local one's microphone.
            mute.isOn = true;
            Assert.False(call.IsAudioBlocked);
            // The local player itself can't be blocked from its own panel.
            dropdown.value = 1;
            Assert.False(mute.interactable || mute.isOn);
            dropdown.value = 0;
            Assert.True(mute.interactable);
        }

        [Fact]
        public void ThePlayersMenuLocksTheViewOnTheChosenPlayerAndUnlocksIt()
        {
            var player = (ScreenPlayer)Present();
            var view = player.GetComponentInChildren<DesktopPlayerMenuView>(true);
            var input = player.Eye.GetComponent<Utilities.NavigationCameraInput>();

            view.PlayerList.GetComponent<TMP_Dropdown>().value = 1;
            Assert.True(view.GoTo.interactable && view.LockTo.interactable);
            // Locked, the view follows the player's head (hidden) and the mouse no longer moves it.
            view.LockTo.isOn = true;
            Assert.False(input.enabled || player.Head.VideoOutputContainer.activeSelf);
            view.LockTo.isOn = false;
            Assert.True(input.enabled);
        }

        [Fact]
        public void UnlockingThePlayersMenuShowsTheFollowedPlayersHeadAgain()
        {
            var player = (ScreenPlayer)Present();
            var view = player.GetComponentInChildren<DesktopPlayerMenuView>(true);
            // The head shows its user's camera video.
            player.Head.ToggleUserVideoCamera(true);
            view.PlayerList.GetComponent<TMP_Dropdown>().value = 1;

            view.LockTo.isOn = true;
            Assert.False(player.Head.VideoOutputContainer.activeSelf);
            view.LockTo.isOn = false;
            Assert.True(player.Head.VideoOutputContainer.activeSelf);
        }
    }
}
