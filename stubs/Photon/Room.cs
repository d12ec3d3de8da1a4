// Stand-in for Photon.Realtime's rooms: what the lobby lists (RoomInfo), the room joined (Room),
// and the options it is created with.
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Pun;

namespace Photon.Realtime
{
    public partial class RoomInfo
    {
        public RoomInfo(string name, Hashtable properties)
        {
            Name = name;
            CustomProperties.Merge(properties);
        }

        public string Name { get; }
        public Hashtable CustomProperties { get; } = new Hashtable();
        public bool IsOpen { get; set; } = true;
        public bool IsVisible { get; set; } = true;
        public int MaxPlayers { get; set; }
        public virtual int PlayerCount { get; protected set; }
        public bool RemovedFromList { get; internal set; }
    }

    public partial class Room : RoomInfo
    {
        public Room(string name, RoomOptions options) : base(name, options?.CustomRoomProperties)
        {
            if (options == null) return;
            IsOpen = options.IsOpen;
            IsVisible = options.IsVisible;
            MaxPlayers = options.MaxPlayers;
        }

        public Dictionary<int, Player> Players { get; } = new Dictionary<int, Player>();
        public override int PlayerCount => Players.Count;

        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            // The change is merged and announced in this process at once, whereas Photon sends it
            // to the server and updates the room from the server's answer.
            CustomProperties.Merge(propertiesToSet);
            PhotonNetwork.RaiseRoomPropertiesUpdate(propertiesToSet);
            return true;
        }
    }

    public partial class RoomOptions
    {
        public bool IsVisible { get; set; } = true;
        public bool IsOpen { get; set; } = true;
        public int MaxPlayers { get; set; }
        public bool CleanupCacheOnLeave { get; set; } = true;
        public bool PublishUserId { get; set; }
        public Hashtable CustomRoomProperties { get; set; }
        public string[] CustomRoomPropertiesForLobby { get; set; }
    }
}
