/*
 * Mirrors a Laser across the network. The owner copies its laser's end point and normal into two
 * fields each frame, and those fields are synced with spline interpolation. Other clients push the
 * interpolated values back into their own Laser. Visibility and length travel as buffered RPCs.
 * Initialize is repeated in the handlers and in Hide so each one works even when it is called
 * before Awake has set the reference.
 */
using ELNERA.BaseNetworking;
using Photon.Pun;
using UnityEngine;

namespace ELNERA.BaseVR
{
	[RequireComponent(typeof(Laser))]
	public class NetworkedLaser : NetworkedBehaviour
	{
		private static class Rpc
		{
			public const string SetLength = "RpcSetLength";
			public const string Show = "RpcShow";
			public const string Hide = "RpcHide";
		}

		private Vector3 _destPosition;
		private Vector3 _destNormal;
		private Laser _laser;

		public Transform Tip => _laser.TipJoint;

		private void Awake()
		{
			Initialize();
		}

		private void Initialize()
		{
			if (_laser == null)
			{
				_laser = GetComponent<Laser>();
			}
		}

		protected override void Start()
		{
			base.Start();

			// The getter and setter let the sync layer read the owner's value and write the values
			// it receives, blending between them with Vector3.Lerp.
			SyncInterpolatable(
				new SplineInterpolation<Vector3>(
						 () => _destPosition,
						 pos => _destPosition = pos,
						 Vector3.Lerp,
						 0.2f
						 ));


			SyncInterpolatable(
				new SplineInterpolation<Vector3>(
						 () => _destNormal,
						 norm => _destNormal = norm,
						 Vector3.Lerp,
						 0.2f
						 ));
		}

		protected override void Update()
		{
			base.Update();

			// Only the owner writes the fields and every other client only reads them, so the
			// synced values flow one way.
			if (IsOwner)
			{
				_destPosition = _laser.Position;
				_destNormal = _laser.Normal;
			}
			else
			{
				_laser.SetWorldDestination(_destPosition, _destNormal);
			}
		}

		public void SetLocalDestination()
		{
			_laser.SetLocalDestination();
		}

		public void SetWorldDestination(Vector3 pos, Vector3 normal)
		{
			_laser.SetWorldDestination(pos, normal);
		}

		public void Show()
		{
			// Sends nothing, and so leaves no buffered entry, when the local laser is already
			// visible.
			if (_laser.IsVisible == false)
			{
				RPC(Rpc.Show, RpcTarget.AllBuffered);
			}
		}

		public void Hide()
		{
			Initialize();
			if (_laser.IsVisible)
			{
				RPC(Rpc.Hide, RpcTarget.AllBuffered);
			}
		}

		public void SetLength(float length)
		{
			// The buffer hands the last length to clients who join later.
			RPC(Rpc.SetLength, RpcTarget.OthersBuffered, length);

			// Since the RPC won't fire on the instigator, manually set the length
			RpcSetLength(length);
		}

		[PunRPC]
		private void RpcShow()
		{
			Initialize();

			_laser.Show();
		}

		[PunRPC]
		private void RpcHide()
		{
			Initialize();

			_laser.Hide();
		}

		[PunRPC]
		private void RpcSetLength(float length)
		{
			Initialize();

			_laser.SetLength(length);
		}
	}
}
