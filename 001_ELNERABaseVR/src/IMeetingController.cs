/*
 * Meeting-wide controls that act on players: checking and transferring authority, teleporting,
 * tools, speaking state, and blocking or projecting audio and video. Null targets are allowed
 * where marked.
 */
using JetBrains.Annotations;

namespace ELNERA.BaseVR
{
	public interface IMeetingController
	{
		bool HasAuthority();

		void TransferAuthority(PlayerController newOwner);
		void RemoteTeleport([CanBeNull] PlayerController target, bool spaced = false);

		void EnableTool(PlayerController player, string toolId, bool isOn);

		bool IsSpeaking(PlayerController player);

		void BlockUserAudio([CanBeNull] PlayerController player, bool isOn);
		void BlockUserVideo([CanBeNull] PlayerController player, bool isOn);
		void ProjectUserCamera([CanBeNull] PlayerController player, bool isOn);
	}
}
