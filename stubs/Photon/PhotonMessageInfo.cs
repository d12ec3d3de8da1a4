// Stand-in for Photon.Pun.PhotonMessageInfo: who sent an RPC, from which view, and when.
using Photon.Realtime;

namespace Photon.Pun
{
    public struct PhotonMessageInfo
    {
        public PhotonMessageInfo(Player sender, double timestamp, PhotonView view)
        {
            Sender = sender;
            SentServerTime = timestamp;
            photonView = view;
        }

        public readonly Player Sender;
        public readonly PhotonView photonView;
        public double SentServerTime { get; }
    }
}
