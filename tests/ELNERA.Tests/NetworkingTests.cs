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
            var connection = new NetConnection();
            connection.ConnectOffline();
            var joined = false;
            Assert.True(new NetMatchMaker().CreateRoom("room", new RoomOptions(), () => joined = true));
            Assert.True(joined && connection.IsConnected && connection.IsOffline);
        }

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

            net.SetDisplayMode(DisplayMode.On);

            Assert.Equal((int)DisplayMode.On, net.State);
            Assert.Equal(DisplayMode.On, net.GetComponent<MaterialTweener>().Mode);
        }

        [Fact]
        public void OutsideARoomRpcsAreNotRunAndOthersNeverReachTheLocalPlayer()
        {
            var net = CreateNetTweener();
            net.SetDisplayMode(DisplayMode.On);
            Assert.Equal(0, net.State);

            EnterOfflineRoom();
            net.RPC(nameof(NetworkedState.RPC_SetState), RpcTarget.Others, 3);
            Assert.Equal(0, net.State);
            net.RPC(nameof(NetworkedState.RPC_SetState), PhotonNetwork.LocalPlayer, 3);
            Assert.Equal(3, net.State);
        }

        [Fact]
        public void ConnectingToTheCloudFailsAndIsReportedAsADisconnection()
        {
            var connection = new NetConnection();
            DisconnectCause? reported = null, error = null;
            connection.OnDisconnect.AddListener(cause => reported = cause);

            Assert.True(connection.Connect("app", "eu", () => throw new InvalidOperationException(), cause => error = cause));

            Assert.Equal(DisconnectCause.ExceptionOnConnect, error);
            Assert.Equal(DisconnectCause.ExceptionOnConnect, reported);
            Assert.False(connection.IsConnected || connection.IsConnecting);
            // Without a connection no room can be made.
            Assert.False(new NetMatchMaker().CreateRoom("room", new RoomOptions()));
        }

        [Fact]
        public void LeavingOfflineDisconnectsByClientLogicAndLeavesTheRoom()
        {
            EnterOfflineRoom();
            var connection = new NetConnection();
            DisconnectCause? reported = null;
            connection.OnDisconnect.AddListener(cause => reported = cause);

            connection.Disconnect();

            Assert.Equal(DisconnectCause.DisconnectByClientLogic, reported);
            Assert.False(PhotonNetwork.InRoom || connection.IsConnected);
        }

        [Fact]
        public void RoomAndPlayerPropertiesGiveTheOwnersAuthority()
        {
            EnterOfflineRoom();
            MeetingUtils.InitPlayer();
            PhotonNetwork.OfflineMode = false;
            // Online, a room without an owner MAC lets anyone lead; one with another MAC doesn't.
            var room = new Room("r", null);
            Assert.True(room.CheckAuthority());
            room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { [MeetingUtils.OWNER_MAC] = "FFFFFFFFFFFF" });
            Assert.False(room.CheckAuthority());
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
            typeof(RoomInfo).GetProperty(nameof(RoomInfo.RemovedFromList))!.SetValue(removed, true);

            matchMaker.OnRoomListUpdate(new() { removed });

            Assert.Equal(new[] { "b" }, matchMaker.RoomCache.Keys);
        }
    }
}
