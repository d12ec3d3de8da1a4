/*
 * Combines sending network state with playable playback and adds LocalPlay.
 */
using ELNERA.BaseUnity;

namespace ELNERA.BaseVR
{
	public interface INetworkedPlayablePlayback : INetworkPlayback, IPlayablePlayback
	{
		void LocalPlay();
	}
}
