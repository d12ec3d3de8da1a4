/*
 * Shows or hides every child renderer on all clients through a buffered RPC, so late joiners also
 * get the latest visibility.
 */
using ELNERA.BaseNetworking;
using Photon.Pun;
using UnityEngine;

namespace ELNERA.BaseVR
{
	public class NetworkedDisplayable : NetworkedBehaviour
	{
		private Renderer[] _renderers;

		private void Awake()
		{
			_renderers = GetComponentsInChildren<Renderer>();
			// Called directly rather than over the network, so each instance starts hidden until
			// Show arrives.
			RPC_Display(false);
		}

		public void Show()
		{
			RPC(nameof(RPC_Display), RpcTarget.AllBuffered, true);
		}

		public void Hide()
		{
			RPC(nameof(RPC_Display), RpcTarget.AllBuffered, false);
		}

		[PunRPC]
		public void RPC_Display(bool display)
		{
			foreach (Renderer rend in _renderers)
			{
				rend.enabled = display;
			}
		}
	}
}
