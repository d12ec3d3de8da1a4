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
        public virtual int PlayerCount { get; protected internal set; }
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
            _propertiesForLobby = options.CustomRoomPropertiesForLobby;
        }

        private readonly string[] _propertiesForLobby;

        public Dictionary<int, Player> Players { get; } = new Dictionary<int, Player>();
        public override int PlayerCount => Players.Count;

        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            // The change is merged into CustomProperties at once, and the call always returns
            // true; in Photon the change goes to the server, and the call can return false.
            CustomProperties.Merge(propertiesToSet);
            PhotonNetwork.RaiseRoomPropertiesUpdate(propertiesToSet);
            return true;
        }

        /// <summary>What the lobby lists of the room: its state, player count and the properties named for the lobby.</summary>
        internal RoomInfo ToLobbyInfo()
        {
            var properties = new Hashtable();
            foreach (var key in _propertiesForLobby ?? new string[0])
                if (CustomProperties.ContainsKey(key)) properties[key] = CustomProperties[key];
            return new RoomInfo(Name, properties) { IsOpen = IsOpen, IsVisible = IsVisible, MaxPlayers = MaxPlayers, PlayerCount = PlayerCount };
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
