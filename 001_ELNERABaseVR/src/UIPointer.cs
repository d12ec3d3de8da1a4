/*
 * Acts as one controller's UI pointer. While the owner's hand points and no pointer holds the
 * input module, it enables the module with itself, and drops it when pointing stops. On the first
 * hit it records the hand's pose relative to the pointer, then moves the hand under a locator that
 * follows the hit point, set back by the click distance. The hitting flag is synced, so remote
 * copies snap or release the hand. Stopping a hit or disabling input restores the pointer pose
 * saved in Awake.
 */
using Photon.Pun;
using UnityEngine;
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;

namespace ELNERA.BaseVR
{ // Methods and variables called from the User Menu Tool. 
	public class UIPointer : NetworkedBehaviour, IVRPointer
	{
		[SerializeField]
		private float _clickDistance = 0.04f;
		[SerializeField]
		private VRController _controller;
		[SerializeField]
		private UserMenu _menu;

		private bool _isTouching;
		private Transform _transform;
		private Transform _parent;
		private Vector3 _localPosition;
		private Quaternion _localRotation;
		private Vector3 _handLocalPosition;
		private Quaternion _handLocalRotation;
		private Transform _handLocator;
		private bool _isHitting;

		public Transform RayOrigin => _transform;
		public float ClickDistance => _clickDistance;
		private VRHandModel Hand => _controller.HandModel;
		private VRInputModule Input => VRInputModule.Instance;

		private void Awake()
		{
			_transform = transform;
			_parent = _transform.parent;
			_localPosition = _transform.localPosition;
			_localRotation = _transform.localRotation;
            
			// The hand is parented to this separate object while a hit lasts.
			_handLocator = new GameObject("HandLocator").transform;
			// Registers the getter and setter that sync _isHitting across the network.
			Sync<bool>(NetGetIsHitting, NetSetIsHitting);
		}
		
		private bool CheckTrigger(Collider other) =>
			other == _menu.MenuCollider || other.MatchTag(Tags.SceneUI);

		protected override void Update()
		{
			base.Update();

			if (!IsOwner)
			{
				return;
			}
			
			// Starts hover over UI interactable elements.
			var isPointingButton = Hand.IsPointing();
			// The module is taken only when it is free, so another pointer keeps it until
			// released.
			if (Input.Pointer == null && isPointingButton)
			{
				Input.Enable(this);
			}
			if (Input.Pointer == this && !isPointingButton)
			{
				DisableInput();
			}
		}
		
		public void OnHit(Vector3 point, Vector3 normal)
		{
			if (!_isHitting)
			{
				OnBeginHit();
			}

			// Example: with a hand offset of (0,0,-0.1) and a click distance of 0.04, the locator
			// sits at the hit point plus the pointer's rotation applied to (0,0,-0.14).
			var parentMatrix = Matrix4x4.TRS(point, _transform.rotation, Vector3.one);
			_handLocator.position = parentMatrix.MultiplyPoint(_handLocalPosition - Vector3.forward * _clickDistance);
			_handLocator.rotation = parentMatrix.rotation * _handLocalRotation;
			_isHitting = true;
		}

		private void OnBeginHit()
		{
			var controllerTransform = _controller.transform;
			var handTransform = _controller.HandModel.transform;
			// This offset is captured once per hit, before any reparenting, and is reused by every
			// later OnHit.
			_handLocalPosition = _transform.InverseTransformPoint(handTransform.position);
			_handLocalRotation = Quaternion.Inverse(_transform.rotation) * handTransform.rotation;
			// The pointer is moved under the controller before the hand is moved under the
			// locator.
			_transform.parent = controllerTransform;
			handTransform.parent = _handLocator;
			handTransform.Zero();
		}
		
		public void OnStopHit()
		{
			_isHitting = false;
			ResetHand();
		}

		private void DisableInput()
		{
			Input.Disable();
			ResetHand();
		}

		private void ResetHand()
		{
			_transform.parent = _parent;
			_transform.localPosition = _localPosition;
			_transform.localRotation = _localRotation;
			Hand.ResetParent(false);
		}

		/// <summary>
		/// Sends a vibration when pressing a UI button.
		/// </summary>
		public void SendHapticsFeedback()
		{
			_controller.TriggerHaptics(HapticsProfile.Strong);
		}

		private bool NetGetIsHitting() => _isHitting;

		private void NetSetIsHitting(bool isHitting)
		{
			// Snap or release runs only when the flag changes, so repeated syncs of the same value
			// do nothing.
			if (isHitting != _isHitting)
			{
				if (isHitting)
				{
					Hand.Snap(_handLocator, true);
				}
				else
				{
					Hand.ResetParent(true);
				}
			}

			_isHitting = isHitting;
		}

		private void OnDrawGizmosSelected()
		{
			var pos = transform.position;
			var dir = transform.forward;
			
			Gizmos.color = Color.red;
			Gizmos.DrawRay(pos, dir * _clickDistance);
		}
	}
}
