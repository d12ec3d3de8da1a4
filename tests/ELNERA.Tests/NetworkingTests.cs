/*
 * Exercises the networking layer offline. A connection and match maker open a room, and a
 * networked tweener's state RPC reaches the local player only inside that room. Disconnecting
 * reports the client-logic cause, room custom properties decide authority, and the match maker's
 * room cache follows list updates. The last test builds the connection window by hand, presses
 * Start and steps engine frames until the Meeting scene's spawned player stands at its home point.
 * Most tests call EnterOfflineRoom first, so every later RPC or room check runs inside an offline
 * room.
 */
using System;
using ELNERA.BaseNetworking;
using ELNERA.BaseNetworking.Internal;
using ELNERA.BaseUnity;
using ELNERA.BaseVR;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using Xunit;

namespace ELNERA.Tests
{
    /// <summary>Multi-user networking (BaseNetworking over the Photon stand-in): offline rooms and RPCs.</summary>
    public class NetworkingTests : StandInTest
    {
        /// <summary>Goes offline and opens a room through the program's connection and match maker.</summary>
        internal static void EnterOfflineRoom()
        {
            // ConnectOffline runs before CreateRoom. The final assert checks the callback flag
            // together with the connection flags, so CreateRoom returning true without ever
            // invoking its callback still fails.
            var connection = new NetConnection();
            connection.ConnectOffline();
            var joined = false;
            Assert.True(new NetMatchMaker().CreateRoom("room", new RoomOptions(), () => joined = true));
            Assert.True(joined && connection.IsConnected && connection.IsOffline);
        }

        /// <summary>
        /// Adds the renderer and the MaterialTweener before the NetMaterialTweener on the same
        /// object, because the tests read the MaterialTweener's Mode through the networked
        /// component's GetComponent.
        /// </summary>
        private static NetMaterialTweener CreateNetTweener()
        {
            var go = new GameObject("Glow");
            go.AddComponent<MeshRenderer>().material = new Material((Shader)null);
            go.AddComponent<MaterialTweener>();
            return go.AddComponent<NetMaterialTweener>();
        }

        [Fact]
        public void AStateSetOfflineReachesTheLocalPlayerThroughItsRpc()
        {
            EnterOfflineRoom();
            var net = CreateNetTweener();

            // Inside the offline room, SetDisplayMode reaches the local player through the RPC, so
            // both the networked State (the enum cast to int) and the local tweener's Mode change.
            net.SetDisplayMode(DisplayMode.On);

            Assert.Equal((int)DisplayMode.On, net.State);
            Assert.Equal(DisplayMode.On, net.GetComponent<MaterialTweener>().Mode);
        }

        [Fact]
        public void OutsideARoomRpcsAreNotRunAndOthersNeverReachTheLocalPlayer()
        {
            // No room has been entered yet, so the RPC behind SetDisplayMode is not run and State
            // keeps its default of 0.
            var net = CreateNetTweener();
            net.SetDisplayMode(DisplayMode.On);
            Assert.Equal(0, net.State);

            EnterOfflineRoom();
            // RpcTarget.Others excludes the local player and offline there is no one else, so
            // State stays 0; the same RPC sent to PhotonNetwork.LocalPlayer then sets it to 3.
            net.RPC(nameof(NetworkedState.RPC_SetState), RpcTarget.Others, 3);
            Assert.Equal(0, net.State);
            net.RPC(nameof(NetworkedState.RPC_SetState), PhotonNetwork.LocalPlayer, 3);
            Assert.Equal(3, net.State);
        }

        [Fact]
        public void LeavingOfflineDisconnectsByClientLogicAndLeavesTheRoom()
        {
            EnterOfflineRoom();
            // A fresh NetConnection, not the one EnterOfflineRoom used, does the disconnecting;
            // the asserts check PhotonNetwork's room state as well as this instance's flag.
            var connection = new NetConnection();
            DisconnectCause? reported = null;
            // Nullable, so a listener that never fires leaves null and fails the equality assert.
            connection.OnDisconnect.AddListener(cause => reported = cause);

            connection.Disconnect();

            Assert.Equal(DisconnectCause.DisconnectByClientLogic, reported);
            Assert.False(PhotonNetwork.InRoom || connection.IsConnected);
        }

        [Fact]
        public void RoomAndPlayerPropertiesGiveTheOwnersAuthority()
        {
            EnterOfflineRoom();
            // With OfflineMode switched off after InitPlayer, CheckAuthority takes its online path
            // and compares the room's owner MAC property.
            MeetingUtils.InitPlayer();
            PhotonNetwork.OfflineMode = false;
            // Online, a room without an owner MAC lets anyone lead; one with another MAC doesn't.
            var room = new Room("r", null);
            Assert.True(room.CheckAuthority());
            room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { [MeetingUtils.OWNER_MAC] = "FFFFFFFFFFFF" });
            Assert.False(room.CheckAuthority());
            // ChangeAuthority hands the room to the local player, after which CheckAuthority is
            // true again despite the foreign MAC set above.
            room.ChangeAuthority(PhotonNetwork.LocalPlayer);
            Assert.True(room.CheckAuthority());
        }

        [Fact]
        public void MatchMakerKeepsTheRoomListFromItsUpdates()
        {
            var matchMaker = new NetMatchMaker();
            var a = new RoomInfo("a", null);
            var b = new RoomInfo("b", null);
            matchMaker.OnRoomListUpdate(new() { a, b });
            var removed = new RoomInfo("a", null);
            // RemovedFromList is set by reflection. The second update carries only a removed "a",
            // so "a" leaves RoomCache, while "b", absent from that update, is kept rather than
            // dropped.
            typeof(RoomInfo).GetProperty(nameof(RoomInfo.RemovedFromList))!.SetValue(removed, true);

            matchMaker.OnRoomListUpdate(new() { removed });

            Assert.Equal(new[] { "b" }, matchMaker.RoomCache.Keys);
        }
    

        /// <summary>
        /// Creates a named object with a RectTransform under parent, keeping local placement
        /// (worldPositionStays false). It returns the existing component when there is one, as for
        /// RectTransform itself, and adds it otherwise.
        /// </summary>
        private static T UI<T>(string name, Transform parent) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        /// <summary>The meeting scene: a spawner of the VR player prefab and its home point.</summary>
        private static IPunPrefabPool RegisterMeetingScene()
        {
            // The prefab is kept across scene loads so the returned pool can still instantiate it
            // after the Meeting scene replaces the current one.
            var prefab = TeleportTests.PlayerPrefab();
            UnityEngine.Object.DontDestroyOnLoad(prefab);
            // Registers scene index 1 as "Meeting"; the callback builds its objects when that
            // scene loads.
            UnityEngine.SceneManagement.SceneManager.RegisterScene(1, "Meeting", () =>
            {
                var home = new GameObject("Home");
                // Home and Spawner stay inactive until their fields are set, so their components'
                // enable-time code already sees the markers, prefab and home point assigned.
                home.SetActive(false);
                home.transform.position = new Vector3(3, 0, 3);
                var point = home.AddComponent<TeleportPoint>();
                // Each of the TeleportPoint's two marker fields gets its own object with a
                // renderer.
                foreach (var marker in new[] { "_arrowPointer", "_groundMarker" })
                {
                    var m = new GameObject(marker);
                    m.AddComponent<MeshRenderer>().material = new Material((Shader)null);
                    SetField(point, marker, m);
                }
                home.SetActive(true);
                var spawner = new GameObject("Spawner");
                spawner.SetActive(false);
                SetField(spawner.AddComponent<SimplePlayerResolver>(), "_playerPrefab", prefab);
                SetField(spawner.AddComponent<PlayerSpawner>(), "_home", point);
                spawner.SetActive(true);
            });
            // The caller installs this pool as PhotonNetwork.PrefabPool so the spawned player is
            // built from the registered prefab.
            return new TeleportTests.PlayerPool { Prefab = prefab };
        }

        [Fact]
        public void OfflineTheConnectionWindowOpensARoomLoadsTheMeetingAndSpawnsThePlayerAtHome()
        {
            var pool = RegisterMeetingScene();
            // The connection and the scene loader outlive the connection scene.
            var project = new GameObject("ProjectContext");
            // ProjectContext is kept inactive until its Installers list is set, so it starts with
            // both installers in place.
            project.SetActive(false);
            var installers = new Zenject.MonoInstaller[] { project.AddComponent<ConnectionInstaller>(), project.AddComponent<SceneLoaderInstaller>() };
            project.AddComponent<Zenject.ProjectContext>().Installers = installers;
            project.SetActive(true);
            // Set before the connection scene activates so the later spawn goes through the pool.
            PhotonNetwork.PrefabPool = pool;
            var root = new GameObject("Connection");
            root.SetActive(false);
            root.AddComponent<Zenject.SceneContext>();
            var canvas = UI<Canvas>("Canvas", root.transform).transform;
            var selector = UI<TypeConnectionSelector>("Type", canvas);
            // Only the offline toggle starts on, which is why the window reports "Offline" and
            // Start opens a room without a server; each string names both the object and the
            // selector field it fills.
            foreach (var (field, on) in new[] { ("_createToggle", false), ("_joinToggle", false), ("_offlineToogle", true) })
            {
                var toggle = UI<UnityEngine.UI.Toggle>(field, canvas);
                toggle.isOn = on;
                SetField(selector, field, toggle);
            }
            SetField(selector, "_createPanel", UI<RectTransform>("Create", canvas));
            SetField(selector, "_joinPanel", UI<RectTransform>("Join", canvas));
            selector.OnToggleChanged = new UnityEngine.Events.UnityEvent();
            var window = UI<ConnectionWindow>("Window", canvas);
            window.StatusText = UI<TMPro.TextMeshProUGUI>("Status", canvas);
            window.VRToggle = UI<UnityEngine.UI.Toggle>("VR", canvas);
            window.NameInput = UI<TMPro.TMP_InputField>("Name", canvas);
            window.RoomNameInput = UI<TMPro.TMP_InputField>("RoomName", canvas);
            window.RoomsDropdown = UI<TMPro.TMP_Dropdown>("Rooms", canvas);
            window.StartButton = UI<UnityEngine.UI.Button>("Start", canvas);
            window.TypeConnectionSelector = selector;
            window.TargetScene = "Meeting";
            window.NameInput.text = "Ana";
            window.RoomNameInput.text = "Room1";
            // Activating root starts the SceneContext and the UI together; one engine step lets
            // the window read the toggles and set its status and Start button.
            root.SetActive(true);
            StandInEngine.Step();

            Assert.Equal("Offline", window.StatusText.text);
            Assert.True(window.StartButton.interactable);
            window.StartButton.onClick.Invoke();

            Assert.Equal("Room1", PhotonNetwork.CurrentRoom.Name);
            Assert.Equal("Loading Scene", window.StatusText.text);
            // The scene load and spawn take frames: up to 30 for a player to become Owner, then up
            // to 120 for the eye to reach the home point's x and z at a height of 1.6.
            Assert.True(StandInEngine.RunUntil(() => PlayerController.Owner != null, 30));
            Assert.Equal("Ana", PhotonNetwork.LocalPlayer.NickName);
            Assert.True(StandInEngine.RunUntil(() => Vector3.Distance(PlayerController.Owner.EyeTransform.position, new Vector3(3, 1.6f, 3)) < 1e-3f, 120));
        }
    }
}
