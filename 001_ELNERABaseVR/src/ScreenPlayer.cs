/*
 * Runs a player whose view is a NavigationCamera on its Eye, moved by tweens. Start removes camera
 * input from instances the local player does not own. GoToPlayer moves the camera to another
 * player's head. LockToPlayer makes the owner repeat that every LateUpdate, hides that player's
 * head and turns off camera input until Unlock restores both. DoTeleport raises floor-level
 * targets by a default height, removes roll and waits for the tween's duration.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using ELNERA.Utilities;
using ELNERA.BaseUnity;

namespace ELNERA.BaseVR
{
	public class ScreenPlayer : PlayerController
	{
		[SerializeField]
		private float _defaultHeight = 1.65f;

		private NavigationCamera _camera;
		private NavigationCameraInput _cameraInput;

		private bool _locked;
		private PlayerController _targetPlayer;

		public NavigationCamera Camera
		{
			get
			{
				if (_camera == null)
				{
					_camera = Eye.GetComponent<NavigationCamera>();
				}

				return _camera;
			}
		}

		protected override void Start()
		{
			base.Start();

			_cameraInput = Camera.GetComponent<NavigationCameraInput>();

			if (!IsOwner && _cameraInput != null)
			{
				Destroy(_cameraInput);
			}
		}

		private void LateUpdate()
		{
			if (IsOwner && _locked)
			{
				// Follows every frame with lockRotation false, so the camera also takes the head's
				// pitch and roll.
				GoToPlayer(_targetPlayer, false);
			}
		}

		public void GoToPlayer(PlayerController player, bool lockRotation = true)
		{
			if (player == null) return;

			Transform t = player.Head.transform;
			Vector3 position = t.position;
			Quaternion rotation = t.rotation;

			Vector3 euler = rotation.eulerAngles;
			if (lockRotation)
			{
				// Only yaw is kept: a head at (20, 90, 5) degrees gives a camera rotation of (0,
				// 90, 0).
				euler.x = euler.z = 0f;
			}
			rotation = Quaternion.Euler(euler);

			// A time of zero makes this a jump rather than a glide.
			Camera.TweenTo(position, rotation, 0, zoomDistance: 1);
		}

		public void LockToPlayer(PlayerController player)
		{
			_locked = true;
			if (_targetPlayer != null)
			{
				// The previous target's head is shown again first, so only one head is hidden at a
				// time.
				_targetPlayer.Head.SetVisible(true);
			}
			_targetPlayer = player;

			player.Head.SetVisible(false);
			_cameraInput.enabled = false;
		}

		public void Unlock()
		{
			_locked = false;

			if (_targetPlayer != null)
			{
				// One last move with only yaw levels the camera before input is turned back on.
				GoToPlayer(_targetPlayer);
				_targetPlayer.Head.SetVisible(true);
			}

			_cameraInput.enabled = true;
			_targetPlayer = null;
		}

		public override async UniTask DoTeleport
		(
			Vector3 position,
			Quaternion rotation,
			float time,
			CameraPoseMode mode = CameraPoseMode.FloorLevel,
			float distance = 1
		)
		{
			if (mode == CameraPoseMode.FloorLevel)
			{
				position.y += _defaultHeight;
			}

			Vector3 direction = (rotation * Vector3.forward);
			// Passing Vector3.up keeps the forward direction, pitch included, but drops any roll.
			rotation = Quaternion.LookRotation(direction, Vector3.up);

			Camera.TweenTo(position, rotation, time, distance);

			// This waits in scaled time, so a time scale of 0.5 doubles the real wait.
			await UniTask.Delay(TimeSpan.FromSeconds(time), ignoreTimeScale: false, PlayerLoopTiming.Update);
		}
	}
}
