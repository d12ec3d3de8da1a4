/*
 * Exposes a player's voice-call uid and whether that player is speaking.
 */
namespace ELNERA.BaseVR
{
	public interface IXRVoicePlayer
	{
		uint AgoraUid { get; }
		bool IsSpeaking { get; }
	}
}
