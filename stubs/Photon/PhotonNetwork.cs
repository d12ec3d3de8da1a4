// Stand-in for Photon PUN (a game server, not rebuilt): a master server inside this process, which
// keeps the rooms made here. Offline mode, connecting (any app id and region), the lobby's room list,
// creating and joining rooms with the local player alone, views, ownership and RPCs to the local
// player work; no other player is ever reached.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    public enum ClientState { PeerCreated, ConnectingToMasterServer, ConnectedToMasterServer, Joined, Leaving, Disconnecting, Disconnected }

    public static partial class PhotonNetwork
    {
        private static readonly List<object> CallbackTargets = new List<object>();
        private static readonly Dictionary<int, PhotonView> Views = new Dictionary<int, PhotonView>();
        /// <summary>The rooms of this process's master server; a room stays when its players leave (nothing closes it).</summary>
        private static readonly Dictionary<string, Room> Rooms = new Dictionary<string, Room>();
        private static bool _offlineMode;
        private static int _lastSceneViewId;
        private static int _lastInstantiatedId;

        /// <summary>The player of this process; it exists before any connection, as under Photon.</summary>
        public static Player LocalPlayer { get; } = new Player(-1, true);

        public static ClientState NetworkClientState { get; private set; } = ClientState.PeerCreated;
        public static Room CurrentRoom { get; private set; }
        public static bool InRoom => CurrentRoom != null;
        public static bool IsConnected => OfflineMode || NetworkClientState == ClientState.ConnectedToMasterServer || NetworkClientState == ClientState.Joined;
        public static bool IsConnectedAndReady => IsConnected;
        public static Player MasterClient => InRoom ? LocalPlayer : null;
        public static bool IsMasterClient => OfflineMode || MasterClient == LocalPlayer;
        public static bool IsMessageQueueRunning { get; set; } = true;
        public static int SendRate { get; set; } = 30;
        public static int SerializationRate { get; set; } = 10;
        public static string NickName { get => LocalPlayer.NickName; set => LocalPlayer.NickName = value; }
        public static IPunPrefabPool PrefabPool { get; set; } = new DefaultPool();
        public static double Time => UnityEngine.Time.realtimeSinceStartupAsDouble;
        public static PhotonView[] PhotonViews => Views.Values.ToArray();

        /// <summary>
        /// Switching on connects to a local "master server" at once; switching off leaves the offline
        /// room and disconnects.
        /// </summary>
        public static bool OfflineMode
        {
            get => _offlineMode;
            set
            {
                if (value == _offlineMode) return;
                if (value)
                {
                    _offlineMode = true;
                    NetworkClientState = ClientState.ConnectedToMasterServer;
                    Raise<IConnectionCallbacks>(c => c.OnConnectedToMaster());
                }
                else
                {
                    if (InRoom) LeaveLocalRoom();
                    _offlineMode = false;
                    NetworkClientState = ClientState.Disconnected;
                }
            }
        }

        /// <summary>
        /// Connects at once to the master server of this process, whatever the app id and region, and
        /// lists its rooms to the lobby.
        /// </summary>
        public static bool ConnectUsingSettings(AppSettings appSettings)
        {
            if (NetworkClientState == ClientState.ConnectingToMasterServer) return false;
            if (OfflineMode)
            {
                Debug.LogWarning("ConnectUsingSettings() disabled the offline mode.");
                OfflineMode = false;
            }
            NetworkClientState = ClientState.ConnectedToMasterServer;
            Raise<IConnectionCallbacks>(c => c.OnConnectedToMaster());
            var rooms = Rooms.Values.Where(room => room.IsVisible).Select(room => room.ToLobbyInfo()).ToList();
            Raise<ILobbyCallbacks>(c => c.OnRoomListUpdate(rooms));
            return true;
        }

        public static void Disconnect()
        {
            if (!IsConnected) return;
            if (InRoom) LeaveLocalRoom();
            _offlineMode = false;
            NetworkClientState = ClientState.Disconnected;
            Raise<IConnectionCallbacks>(c => c.OnDisconnected(DisconnectCause.DisconnectByClientLogic));
        }

        /// <summary>Offline the room is the client's own; online the master server keeps it, and a taken name fails.</summary>
        public static bool CreateRoom(string roomName, RoomOptions roomOptions = null)
        {
            if (NetworkClientState != ClientState.ConnectedToMasterServer)
            {
                Debug.LogError("CreateRoom failed: the client is " + (InRoom ? "already in a room." : "not connected to a master server."));
                return false;
            }
            var room = new Room(string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName, roomOptions);
            if (!OfflineMode && Rooms.ContainsKey(room.Name))
            {
                Raise<IMatchmakingCallbacks>(c => c.OnCreateRoomFailed(32766, "A game with the specified id already exist."));
                return true;
            }
            if (!OfflineMode) Rooms[room.Name] = room;
            EnterLocalRoom(room);
            return true;
        }

        /// <summary>Offline, joining any room enters a local one, as under PUN; online, a room of the master server.</summary>
        public static bool JoinRoom(string roomName)
        {
            if (OfflineMode || NetworkClientState != ClientState.ConnectedToMasterServer) return CreateRoom(roomName);
            if (Rooms.TryGetValue(roomName ?? string.Empty, out var room)) EnterLocalRoom(room);
            else Raise<IMatchmakingCallbacks>(c => c.OnJoinRoomFailed(32758, "Game does not exist"));
            return true;
        }

        public static bool LeaveRoom()
        {
            if (!InRoom) return false;
            LeaveLocalRoom();
            return true;
        }

        public static void SendAllOutgoingCommands() { }

        public static void AddCallbackTarget(object target)
        {
            if (!CallbackTargets.Contains(target)) CallbackTargets.Add(target);
        }

        public static void RemoveCallbackTarget(object target) { CallbackTargets.Remove(target); }

        /// <summary>Copies the pool's prefab with new view ids owned by the local player; needs a room.</summary>
        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group = 0, object[] data = null)
        {
            if (!InRoom)
            {
                Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room.");
                return null;
            }
            var go = PrefabPool.Instantiate(prefabName, position, rotation);
            if (go == null) return null;
            foreach (var view in go.GetComponentsInChildren<PhotonView>(true))
            {
                LocalCleanPhotonView(view);
                view.ViewID = LocalPlayer.ActorNumber * 1000 + ++_lastInstantiatedId;
                view.Owner = LocalPlayer;
                view.InstantiationData = data;
                RegisterPhotonView(view);
            }
            go.SetActive(true);
            return go;
        }

        public static void Destroy(GameObject target)
        {
            foreach (var view in target.GetComponentsInChildren<PhotonView>(true)) LocalCleanPhotonView(view);
            PrefabPool.Destroy(target);
        }

        public static void RegisterPhotonView(PhotonView view)
        {
            if (view.ViewID == 0) return;
            if (Views.TryGetValue(view.ViewID, out var other) && other != view && other != null)
            {
                Debug.LogError($"PhotonView ID duplicate found: {view.ViewID}. The new view keeps it.");
            }
            Views[view.ViewID] = view;
        }

        public static bool LocalCleanPhotonView(PhotonView view)
        {
            return Views.TryGetValue(view.ViewID, out var found) && found == view && Views.Remove(view.ViewID);
        }

        internal static PhotonView FindView(int viewId)
        {
            return Views.TryGetValue(viewId, out var view) && view != null ? view : null;
        }

        /// <summary>Under Unity the editor numbers the scene's views; here they are numbered as they wake.</summary>
        internal static int AllocateSceneViewId()
        {
            do _lastSceneViewId++; while (Views.ContainsKey(_lastSceneViewId));
            return _lastSceneViewId;
        }

        internal static void RaiseRoomPropertiesUpdate(Hashtable changed) { Raise<IInRoomCallbacks>(c => c.OnRoomPropertiesUpdate(changed)); }

        internal static void RaisePlayerPropertiesUpdate(Player player, Hashtable changed) { Raise<IInRoomCallbacks>(c => c.OnPlayerPropertiesUpdate(player, changed)); }

        private static void EnterLocalRoom(Room room)
        {
            CurrentRoom = room;
            LocalPlayer.ActorNumber = 1;
            LocalPlayer.UserId ??= Guid.NewGuid().ToString();
            CurrentRoom.Players[1] = LocalPlayer;
            NetworkClientState = ClientState.Joined;
            Raise<IMatchmakingCallbacks>(c => c.OnJoinedRoom());
        }

        private static void LeaveLocalRoom()
        {
            CurrentRoom.Players.Remove(LocalPlayer.ActorNumber);
            CurrentRoom = null;
            LocalPlayer.ActorNumber = -1;
            NetworkClientState = ClientState.ConnectedToMasterServer;
            Raise<IMatchmakingCallbacks>(c => c.OnLeftRoom());
        }

        private static void Raise<T>(Action<T> callback)
        {
            foreach (var target in CallbackTargets.OfType<T>().ToArray()) callback(target);
        }

        /// <summary>Forgets the room, views and callback targets (the stand-in world is reset).</summary>
        public static void ResetLocalRoom()
        {
            CallbackTargets.Clear();
            Views.Clear();
            Rooms.Clear();
            CurrentRoom = null;
            _offlineMode = false;
            NetworkClientState = ClientState.PeerCreated;
            LocalPlayer.ActorNumber = -1;
            LocalPlayer.CustomProperties.Clear();
            IsMessageQueueRunning = true;
            PrefabPool = new DefaultPool();
            _lastSceneViewId = 0;
            _lastInstantiatedId = 0;
        }
    }

    public interface IPunPrefabPool
    {
        GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);
        void Destroy(GameObject gameObject);
    }

    /// <summary>PUN's default pool: prefabs from Resources, copied inactive.</summary>
    public class DefaultPool : IPunPrefabPool
    {
        public GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation)
        {
            var prefab = Resources.Load<GameObject>(prefabId);
            if (prefab == null)
            {
                Debug.LogError("DefaultPool failed to load \"" + prefabId + "\". Make sure it's in a \"Resources\" folder.");
                return null;
            }
            var active = prefab.activeSelf;
            prefab.SetActive(false);
            var copy = UnityEngine.Object.Instantiate(prefab, position, rotation);
            prefab.SetActive(active);
            return copy;
        }

        public void Destroy(GameObject gameObject) { UnityEngine.Object.Destroy(gameObject); }
    }
}

namespace Photon.Realtime
{
    public partial class AppSettings
    {
        public string AppIdRealtime { get; set; }
        public string AppVersion { get; set; }
        public string FixedRegion { get; set; }
        public bool UseNameServer { get; set; } = true;
    }
}
