using Photon.Realtime;

namespace ELNERA.BaseVR
{
	public interface INetworkPlayback
	{
		/// <summary>
		/// Calls a network method on player to send current state
		/// </summary>
		void SendStateTo(Player player);
	}
}
