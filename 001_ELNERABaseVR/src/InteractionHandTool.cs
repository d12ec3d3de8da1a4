/*
 * Links a Tool to its InteractionHand: network start passes the tool's controller and clip source
 * to the hand, and the activate RPC becomes the hand's IsActive flag.
 */
using Photon.Pun;
using UnityEngine;

namespace ELNERA.BaseVR
{
	[RequireComponent( typeof(InteractionHand) )]
	public class InteractionHandTool : Tool
	{
		private InteractionHand _hand;

		private void Awake()
		{
			_hand = GetComponent<InteractionHand>();
		}

		protected override void NetworkStart()
		{
			base.NetworkStart();
			_hand.Init( Controller, HandClipSource );
		}

		[PunRPC]
		protected override void RPC_SetActive(bool active)
		{
			_hand.IsActive = active;
		}
	}
}
