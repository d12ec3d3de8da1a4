using System;
using System.Collections.Generic;
using ELNERA.BaseUnity;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine.Events;

namespace ELNERA.BaseNetworking
{
    /// <summary>
    /// Creates and joins Photon rooms, reporting the outcome to the callbacks of the request, and
    /// keeps the lobby's room list (RoomCache) up to date from the list updates.
    /// </summary>
    public class NetMatchMaker : IMatchmakingCallbacks, ILobbyCallbacks
    {
        private Action _onJoined;
        private Action<short, string> _onError;

        public NetMatchMaker()
        {
            PhotonNetwork.AddCallbackTarget(this);
        }

        public Dictionary<string, RoomInfo> RoomCache { get; } = new Dictionary<string, RoomInfo>();
        public UnityEvent<List<RoomInfo>> OnUpdateRoomList { get; } = new GenericEvent<List<RoomInfo>>();
        public bool InRoom => PhotonNetwork.InRoom;

        /// <summary>False when the request could not be sent (not connected, or already in a room).</summary>
        public bool CreateRoom(string roomName, RoomOptions options, Action onJoined = null, Action<short, string> onError = null)
        {
            SetCallbacks(onJoined, onError);
            return PhotonNetwork.CreateRoom(roomName, options);
        }

        public bool JoinRoom(string roomName, Action onJoined = null, Action<short, string> onError = null)
        {
            SetCallbacks(onJoined, onError);
            return PhotonNetwork.JoinRoom(roomName);
        }

        private void SetCallbacks(Action onJoined, Action<short, string> onError)
        {
            _onJoined = onJoined;
            _onError = onError;
        }

        public void OnJoinedRoom()
        {
            var callback = _onJoined;
            SetCallbacks(null, null);
            callback?.Invoke();
        }

        public void OnCreateRoomFailed(short returnCode, string message) => Fail(returnCode, message);

        public void OnJoinRoomFailed(short returnCode, string message) => Fail(returnCode, message);

        public void OnLeftRoom() { }

        private void Fail(short returnCode, string message)
        {
            var callback = _onError;
            SetCallbacks(null, null);
            callback?.Invoke(returnCode, message);
        }

        /// <summary>The update holds only the rooms that changed; removed ones leave the cache.</summary>
        public void OnRoomListUpdate(List<RoomInfo> roomList)
        {
            foreach (var room in roomList)
            {
                if (room.RemovedFromList) RoomCache.Remove(room.Name);
                else RoomCache[room.Name] = room;
            }
            OnUpdateRoomList.Invoke(roomList);
        }
    }
}
