/*
 * Stores and reads room metadata in the custom property hashtable of a Photon room.
 * CreateRoomOptions builds that hashtable for a new room, and the extension methods read it back
 * from a RoomInfo. CheckProject uses the stored project id and modification ticks to decide
 * whether a room belongs to exactly this version of a project.
 */
using ExitGames.Client.Photon;
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using Photon.Realtime;

namespace ELNERA.XRPlatform
{
    public static class RoomUtils
    {
        private const string ROOM_DESCRIPTION = "ROOM_DESCRIPTION";
        private const string PROJECT_ID = "PROJECT_ID";
        private const string PROJECT_DATE = "PROJECT_DATE";
        private const string IS_PRIVATE = "IS_PRIVATE";
        /// <summary>
        /// These are the four keys that the accessors read; the call channel and owner MAC keys
        /// added in CreateRoomOptions are not in this list.
        /// </summary>
        public static readonly string[] LobbyProps = new[]
        {
            ROOM_DESCRIPTION, PROJECT_ID, PROJECT_DATE, IS_PRIVATE
        };

        /// <summary>
        /// The room code is the Photon room name itself, which is the key PrivateRoomPanel uses in
        /// its cache.
        /// </summary>
        public static string GetRoomCode(this RoomInfo info)
        {
            return info.Name;
        }

        public static string GetRoomDescription(this RoomInfo info)
        {
            return info.GetProperty<string>(ROOM_DESCRIPTION);
        }

        public static string GetProjectId(this RoomInfo info)
        {
            return info.GetProperty<string>(PROJECT_ID);
        }

        public static bool IsPrivate(this RoomInfo info)
        {
            return info.GetProperty<bool>(IS_PRIVATE);
        }

        public static Hashtable CreateRoomOptions(IXRProject project, string roomDescription, bool isPrivate,
            string callChannel)
        {
            // Only the first entry of the MAC address list is recorded as the owner.
            var mac = NetworkUtils.GetMacAddressList()[0];
            Hashtable options = new Hashtable();
            options.Add(ROOM_DESCRIPTION, roomDescription);
            options.Add(PROJECT_ID, project.Id);
            // The date is stored as a long tick count so that CheckProject can compare it exactly.
            options.Add(PROJECT_DATE, project.DateModified.Ticks);
            options.Add(IS_PRIVATE, isPrivate);
            options.Add("CALL_CHANNEL_ID", callChannel);
            options.Add(BaseVR.MeetingUtils.OWNER_MAC, mac);
            return options;
        }

        /// <summary>
        /// Matches only when the id is equal and the modification ticks are identical, so an edited
        /// copy of the same project does not match.
        /// </summary>
        public static bool CheckProject(this RoomInfo room, IXRProject project)
        {
            if(project.Id != room.GetProjectId())
                return false;
            return project.DateModified.Ticks == room.GetProperty<long>(PROJECT_DATE);
        }
    }
}
