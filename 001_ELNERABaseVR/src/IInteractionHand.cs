/*
 * Hand contract used by grabbable objects: it exposes locator, ownership and velocities, receives
 * grab, steal and release notifications, and moves its model.
 */
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

namespace ELNERA.BaseVR
{
	public interface IInteractionHand
	{
		Transform Locator { get; }
		bool IsOwner { get; }
		PhotonView NetView { get; }

		Player OwnerPlayer { get; }

		void OnObjectGrabbed(InteractableObject obj);
		void OnObjectStolen(InteractableObject obj);
		void OnObjectReleased(InteractableObject obj);
		void SnapModelTo(Transform modelParent, bool tween = true);
		void ResetModelParent(bool tween = true);

		Vector3 GetVelocity();
		Vector3 GetAngularVelocity();

		void TriggerHaptics(HapticsProfile profile);
	}
}
