/*
 * Two test classes: CallService checks with no voice service behind it, and meeting flows run end
 * to end through Photon in this process. The call tests show that a join attempt leaves no
 * channel, and that blocking the microphone forces a mute and ignores toggles until it is
 * unblocked. The lobby tests drive the editor UI by invoking button clicks found by hierarchy
 * path, then poll with Pump until a player is spawned in the Presentation scene and check the
 * Photon room's name, its description and that the local player is alone in it. Exit returns to
 * the Lobby disconnected, so the next OpenLobby connects afresh.
 */
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.BaseVR;
using ELNERA.Localization;
using ELNERA.XRPlatform;
using ELNERA.XRProj;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace ELNERA.Tests
{
    /// <summary>Meetings (BaseVR): the voice call over the Agora stand-in, which has no service.</summary>
    public class MeetingTests : StandInTest
    {
        [Fact]
        public void JoiningACallWithNoServiceIsRefusedAndCanBeRetried()
        {
            var call = new CallService("app");
            var joined = false;
            call.OnJoinChannel += (_, _, _) => joined = true;

            // The join is refused: no event is raised, the call is neither connecting nor
            // connected, and ChannelName stays empty.
            call.JoinChannel("room");

            Assert.False(joined || call.IsConnecting || call.IsConnected);
            Assert.Equal(string.Empty, call.ChannelName);
            // Leaving after a refused join and joining again throws nothing and still leaves the
            // channel empty.
            call.LeaveChannel();
            call.JoinChannel("room");
            Assert.Equal(string.Empty, call.ChannelName);
        }

        [Fact]
        public void ABlockedMicrophoneIsMutedAndStaysMutedUntilUnblocked()
        {
            var call = new CallService("app");
            // True turns audio on, as the unmuted state at the end shows.
            call.ToggleAudio(true);
            bool? toggled = null;
            call.OnToggleAudio += on => toggled = on;

            // Blocking mutes and raises OnToggleAudio with false.
            call.BlockAudio(true);
            Assert.True(call.IsAudioMuted && call.IsAudioBlocked);
            Assert.False(toggled);

            toggled = null;
            // While blocked, a request to turn audio on is ignored and raises no event.
            call.ToggleAudio(true);
            Assert.Null(toggled);
            Assert.True(call.IsAudioMuted);

            // After unblocking, the same request takes effect.
            call.BlockAudio(false);
            call.ToggleAudio(true);
            Assert.False(call.IsAudioMuted);
        }
    }

    /// <summary>
    /// Multi-user sessions through the Photon stand-in's master server in this process: the editor's
    /// meeting lobby (Presentations tab) and BaseVR's connection window.
    /// </summary>
    public class MeetingLobbyTests : EditorSceneTest
    {
        /// <summary>
        /// The path may be slash-separated and relative to root, for example
        /// "Interaction/CreateRoom/CreateButton".
        /// </summary>
        private static Button Button(Component root, string path) => root.transform.Find(path).GetComponent<Button>();

        /// <summary>Clicks the join of the project in the Presentations view; its meeting lobby connects.</summary>
        private MeetingLobbyView OpenLobby(string project)
        {
            // Single throws unless exactly one join row carries that project name.
            var row = Object.FindObjectOfType<PresentationView>().GetComponentsInChildren<JoinProjectItem>().Single(item => item.Data.Name == project);
            Button(row, "JoinButton").onClick.Invoke();
            var lobby = Object.FindObjectOfType<MeetingLobbyView>();
            Assert.True(Shown(lobby));
            // No wait is needed: the status must already read "Connected" right after the click.
            Assert.Equal("Connected", lobby.transform.Find("Status").GetComponent<TextMeshProUGUI>().text);
            return lobby;
        }

        /// <summary>Waits for the presentation of the project's scene, with the player spawned in the room.</summary>
        private void AssertPresentedInRoom(string code)
        {
            // After the player's controller exists, the room must be online and named by the
            // lobby's generated code, with the room name typed in the lobby as its description.
            Assert.True(Pump(() => PlayerController.Owner != null, 30));
            Assert.Equal(XRAppScene.Presentation, App.Scene);
            Assert.Equal("Plant", Object.FindObjectOfType<XRPlatform.PresentationScene>().ActiveScene.name);
            Assert.False(PhotonNetwork.OfflineMode);
            Assert.Equal(code, PhotonNetwork.CurrentRoom.Name);
            Assert.Equal("Review", PhotonNetwork.CurrentRoom.GetRoomDescription());
            Assert.Same(PhotonNetwork.LocalPlayer, PhotonNetwork.CurrentRoom.Players.Values.Single());
        }

        private void Exit()
        {
            // The exit waits until the Lobby is back and loading is hidden, and must end both the
            // room and the connection.
            Object.FindObjectOfType<PresentationMenu>().transform.Find("ExitButton").GetComponent<Button>().onClick.Invoke();
            Assert.True(Pump(() => App.Scene == XRAppScene.Lobby && !Loading.IsVisible, 30));
            Assert.False(PhotonNetwork.InRoom || PhotonNetwork.IsConnected);
        }

        [Fact]
        public void ARoomCreatedInAProjectsLobbyIsPresentedThenListedAndJoinedAndAnUnknownCodeIsRefused()
        {
            OpenEditor();
            // The queued answer is the path the file dialog returns when Import opens it;
            // SceneTests.WriteProject writes the project under DataPath.
            SFB.StandaloneFileBrowser.QueueAnswer(SceneTests.WriteProject(DataPath, "plant", "Plant"));
            Button(Object.FindObjectOfType<PresentationView>(), "Import").onClick.Invoke();
            Assert.True(Pump(() => Object.FindObjectOfType<JoinProjectItem>() != null));
            var lobby = OpenLobby("Plant");
            Assert.Equal("Plant", lobby.transform.Find("ProjectName").GetComponent<TextMeshProUGUI>().text);
            lobby.transform.Find("Nickname").GetComponent<TMP_InputField>().text = "Ana";
            lobby.transform.Find("Interaction/CreateRoom/Name").GetComponent<TMP_InputField>().text = "Review";
            // The code is generated by the lobby before creation and is used later to find the
            // same room.
            var code = lobby.transform.Find("Interaction/CreateRoom/Code").GetComponent<TextMeshProUGUI>().text;

            Button(lobby, "Interaction/CreateRoom/CreateButton").onClick.Invoke();

            AssertPresentedInRoom(code);
            Assert.Equal("Ana", PhotonNetwork.LocalPlayer.NickName);
            Exit();

            // The room stays on the master server: the lobby lists it; a code it doesn't know finds nothing.
            lobby = OpenLobby("Plant");
            // An unknown code disables join and shows the localized RoomNotFound.
            var codeInput = lobby.transform.Find("Interaction/PrivateRoom/Code").GetComponent<TMP_InputField>();
            codeInput.text = "unknown";
            Assert.False(Button(lobby, "Interaction/PrivateRoom/JoinButton").interactable);
            Assert.Equal("{Text.RoomNotFound}".GetLocalizedText(), lobby.transform.Find("Interaction/PrivateRoom/Name").GetComponent<TextMeshProUGUI>().text);
            codeInput.text = code;
            Assert.True(Button(lobby, "Interaction/PrivateRoom/JoinButton").interactable);
            // The room list holds exactly one room, whose shown name is its description.
            var room = lobby.GetComponentsInChildren<RoomItem>().Single();
            Assert.Equal("Review", room.transform.Find("Name").GetComponent<TextMeshProUGUI>().text);

            // Joining from the list instead of by code must lead to the same room.
            Button(room, "JoinButton").onClick.Invoke();

            AssertPresentedInRoom(code);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TheConnectionWindowStartsTheMeetingSceneWithThePlayerOfflineAndOnline(bool offline)
        {
            StartScene();
            // The connection scene is loaded by the name the host config gives it.
            UnityEngine.SceneManagement.SceneManager.LoadScene(Host.ConnectionScene.Name);
            Assert.True(Pump(() => Object.FindObjectOfType<ConnectionWindow>() != null));
            var window = Object.FindObjectOfType<ConnectionWindow>();
            window.NameInput.text = "Ana";
            window.RoomNameInput.text = "Review";
            // Create, join and offline are one choice: online is chosen again after offline.
            window.TypeConnectionSelector.transform.Find("Offline").GetComponent<Toggle>().isOn = true;
            // In the offline case, setting Offline again changes nothing; otherwise Create turns
            // online back on, and the status must then reach "Connected".
            window.TypeConnectionSelector.transform.Find(offline ? "Offline" : "Create").GetComponent<Toggle>().isOn = true;
            // Start becomes clickable only once the chosen mode is ready.
            Assert.True(Pump(() => window.StartButton.interactable));
            Assert.Equal(offline ? "Offline" : "Connected", window.StatusText.text);

            window.StartButton.onClick.Invoke();

            Assert.True(Pump(() => PlayerController.Owner != null));
            Assert.Equal(Host.PresentationScenes.Meeting, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Equal("Ana", PlayerController.Owner.UserName);
            // OfflineMode follows the choice, and in both modes the room name is taken from
            // RoomNameInput.
            Assert.Equal(offline, PhotonNetwork.OfflineMode);
            Assert.Equal("Review", PhotonNetwork.CurrentRoom.Name);
        }
    }
}
