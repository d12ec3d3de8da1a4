using ELNERA.BaseNetworking;
using Photon.Pun;
using UnityEngine;

namespace ELNERA.BaseVR
{
	/// <summary>
	/// Holds one int shared by every client; subclasses react to it in StateChanged.
	/// </summary>
	public abstract class NetworkedState : NetworkedBehaviour
	{
		public int State { get; protected set; }

		public void SetState(int state)
		{
			// Even the caller changes state only when its own buffered RPC arrives, so State is
			// identical everywhere.
			RPC(nameof(RPC_SetState), RpcTarget.AllBuffered, state);
		}

		// NOTE :: For some reason this must be declared as public. PUN creates an invalid call otherwise. 
		[PunRPC]
		public void RPC_SetState(int state)
		{
			State = state;
			StateChanged();
		}

		public abstract void StateChanged();

		protected override void Reset()
		{
			base.Reset();

			var photonView = GetComponent<PhotonView>();
			// State travels only by RPC, so per-frame serialization is switched off.
			photonView.Synchronization = ViewSynchronization.Off;
		}
	}
}
