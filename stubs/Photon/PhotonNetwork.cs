// Stand-in for Photon PUN (a game server, not rebuilt): the local player of this process.
using Photon.Realtime;

namespace Photon.Pun
{
    public static partial class PhotonNetwork
    {
        /// <summary>The player of this process; it exists before any connection, as under Photon.</summary>
        public static Player LocalPlayer { get; } = new Player(-1, true);
    }
}
