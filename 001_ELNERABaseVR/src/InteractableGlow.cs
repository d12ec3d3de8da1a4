/*
 * Drives a set of MaterialTweener display modes to show a highlight. Fades are sent as buffered
 * RPCs to all clients, while blinking changes only the local instance. The local _blinking flag
 * decides what a fade-out returns to, so a blinking object goes back to oscillating instead of
 * switching off.
 */
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using Photon.Pun;
using UnityEngine;

namespace ELNERA.BaseVR
{
	public class InteractableGlow : NetworkedBehaviour
	{
		[SerializeField]
		private MaterialTweener[] _tweeners;
    [SerializeField]
		private bool _dynamicallyGetTweens;

		private bool _blinking = false;

		public bool DynamicallyGetTweens
		{
			get { return _dynamicallyGetTweens; }
			set { _dynamicallyGetTweens = value; }
		}

		public void FadeIn()
		{
			RPC( nameof( RPC_FadeIn ), RpcTarget.AllBuffered );
		}

		public void FadeOut()
		{
			RPC( nameof( RPC_FadeOut ), RpcTarget.AllBuffered );
		}

		public void Blink()
		{
			_blinking = true;
			SetDisplayMode( DisplayMode.OscillateOpacity );
		}

		public void StopBlink()
		{
			_blinking = false;
			SetDisplayMode( DisplayMode.None );
		}

		[PunRPC]
		private void RPC_FadeIn()
		{
			SetDisplayMode( DisplayMode.AppearOpacity );
		}

		[PunRPC]
		private void RPC_FadeOut()
		{
			// Example: Blink, then FadeIn, then FadeOut ends in OscillateOpacity; without Blink it
			// ends in None.
			SetDisplayMode( _blinking ? DisplayMode.OscillateOpacity : DisplayMode.None );
		}

		private void SetDisplayMode(DisplayMode mode)
		{
			if ( _dynamicallyGetTweens )
      {
				// Re-reads the child tweeners on each change, so children added or removed since
				// the last call are picked up.
				GetChildTweens();
      }
			for ( int i = 0; i < _tweeners.Length; i++ )
			{
				_tweeners[i].SetDisplayMode( mode );
			}
		}

		private void GetChildTweens()
		{
			_tweeners = GetComponentsInChildren<MaterialTweener>();
		}

		protected override void Reset()
		{
			base.Reset();
			GetChildTweens();
		}
	}
}
