// Stand-in for Photon.Realtime.Player: a player of a room, with the name other players see and
// its custom properties.
using ExitGames.Client.Photon;
using Photon.Pun;

namespace Photon.Realtime
{
    public partial class Player
    {
        public Player(int actorNumber, bool isLocal)
        {
            ActorNumber = actorNumber;
            IsLocal = isLocal;
        }

        public int ActorNumber { get; internal set; }
        public bool IsLocal { get; }
        public string NickName { get; set; } = string.Empty;
        public string UserId { get; internal set; }
        public Hashtable CustomProperties { get; } = new Hashtable();
        public bool IsMasterClient => PhotonNetwork.MasterClient == this;

        /// <summary>Merges the properties in; a null value removes its key, as under Photon.</summary>
        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            CustomProperties.Merge(propertiesToSet);
            PhotonNetwork.RaisePlayerPropertiesUpdate(this, propertiesToSet);
            return true;
        }

        public override string ToString() { return $"#{ActorNumber:00} '{NickName}'"; }
    }
}
