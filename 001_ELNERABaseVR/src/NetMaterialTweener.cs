/*
 * Keeps a MaterialTweener in step across clients. Display modes travel as the shared integer state
 * and colors as a buffered RPC, and each client applies the value it receives to its local
 * tweener.
 */
using Photon.Pun;
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.BaseVR
{
	[RequireComponent(typeof(MaterialTweener))]
	public class NetMaterialTweener : NetworkedState
	{
		private MaterialTweener _tweener;

		private void Awake()
		{
			_tweener = GetComponent<MaterialTweener>();
		}

		public void SetDisplayMode(DisplayMode mode)
		{
			SetState((int)mode);
		}

		public override void StateChanged()
		{
			_tweener.SetDisplayMode((DisplayMode)State);
		}

		public void SetMaterialColor(Color color)
		{
			// AllBuffered runs the RPC locally as well and replays it for clients who join later.
			RPC(nameof(RPC_SetMaterialColor), RpcTarget.AllBuffered, color);
		}

		[PunRPC]
		private void RPC_SetMaterialColor(Color color)
		{
			_tweener.SetMaterialColor(color);
		}
	}
}
