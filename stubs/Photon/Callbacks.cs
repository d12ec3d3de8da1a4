// Stand-in for Photon.Realtime's callback interfaces; PhotonNetwork.AddCallbackTarget registers an
// object for those it implements.
using System.Collections.Generic;
using ExitGames.Client.Photon;

namespace Photon.Realtime
{
    /// <summary>
    /// Photon's interface also has OnConnected, OnRegionListReceived and the custom authentication
    /// callbacks; this stub keeps two.
    /// </summary>
    public interface IConnectionCallbacks
    {
        void OnConnectedToMaster();
        void OnDisconnected(DisconnectCause cause);
    }

    public interface IMatchmakingCallbacks
    {
        void OnJoinedRoom();
        void OnCreateRoomFailed(short returnCode, string message);
        void OnJoinRoomFailed(short returnCode, string message);
        void OnLeftRoom();
    }

    public interface ILobbyCallbacks
    {
        void OnRoomListUpdate(List<RoomInfo> roomList);
    }

    public interface IInRoomCallbacks
    {
        void OnPlayerEnteredRoom(Player newPlayer);
        void OnPlayerLeftRoom(Player otherPlayer);
        void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged);
        void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps);
        void OnMasterClientSwitched(Player newMasterClient);
    }
}
