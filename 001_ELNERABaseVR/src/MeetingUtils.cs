/*
 * Extension helpers that store each player's MAC address as a Photon custom player property and
 * the room owner's MAC as a custom room property. These are compared to decide whether the local
 * player has authority over a room. InitPlayer publishes the local value that CheckAuthority and
 * ChangeAuthority read back.
 */
using ExitGames.Client.Photon;
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.Events;

namespace ELNERA.BaseVR
{
    public static class MeetingUtils
    {
        public const string OWNER_MAC = "OWNER_MAC";
        public const string MAC_ADDRESS = "MAC_ADDRESS";

        public static string GetOwnerMac(this RoomInfo info) => info.GetProperty<string>(OWNER_MAC);

        /// <summary>
        /// Authority holds in offline mode, when the room has no owner set, or when the local
        /// player's stored MAC matches the owner's.
        /// </summary>
        public static bool CheckAuthority(this RoomInfo room)
        {
            if (PhotonNetwork.OfflineMode) return true;

            string ownerMac = room.GetOwnerMac();
            var player = PhotonNetwork.LocalPlayer;
            return string.IsNullOrEmpty(ownerMac) || player.GetMacAddress() == room.GetOwnerMac();
        }

        public static void ChangeAuthority(this Room room, Player owner)
        {
            room.SetCustomProperties(new() { [OWNER_MAC] = owner.GetMacAddress() });
        }

        public static void InitPlayer()
        {
            PhotonNetwork.LocalPlayer.SetProperty(MAC_ADDRESS, NetworkUtils.GetMacAddressList()[0]);
        }

        public static string GetMacAddress(this Player player) => player.GetProperty<string>(MAC_ADDRESS);
    }
}
