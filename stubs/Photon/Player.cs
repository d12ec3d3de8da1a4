// Stand-in for Photon.Realtime.Player: a player of a room, with the name other players see.
namespace Photon.Realtime
{
    public partial class Player
    {
        public Player(int actorNumber, bool isLocal)
        {
            ActorNumber = actorNumber;
            IsLocal = isLocal;
        }

        public int ActorNumber { get; }
        public bool IsLocal { get; }
        public string NickName { get; set; } = string.Empty;
        public override string ToString() { return $"#{ActorNumber:00} '{NickName}'"; }
    }
}
