using System;
using System.Collections.Generic;
using ELNERA.BaseNetworking;
using UnityEngine;

namespace ELNERA.BaseVR
{
	/// <summary>
	/// Wraps around connecited gameObject to expose unified reading/calling functions for controllers
	/// </summary>
	public class VRController : NetworkedBehaviour
	{
		/// <summary>
		/// Maximum time between two clicks of an input sequence before it is reset
		/// </summary>
		private const float SEQUENCE_TIMER = 0.2f;

		/// <summary>
		/// The source interface for the platform-specific component
		/// </summary>
		public IVRInputSource Source {
			get {
				// Cached on first access; if no component implements the interface this stays null
				// and every call retries the lookup.
				if (_source == null) {
					_source = GetComponent<IVRInputSource>();
				}
				return _source;
			}
		}
		private IVRInputSource _source;

		/// <summary>
		/// The reference to the component which represents the hand
		/// </summary>
		public VRHandModel HandModel {
			get {
				if (_handModel == null) {
					_handModel = GetComponentInChildren<VRHandModel>();
				}
				return _handModel;
			}
		}
		private VRHandModel _handModel;

		/// <summary>
		/// Check <see cref="NetworkedTransform"/>
		/// </summary>
		public NetworkedTransform NetTransform {
			get {
				// A separate flag is used so a missing NetworkedTransform is looked up only once
				// instead of on every access.
				if (!_isNetTransformCached) {
					_cachedNetTransform = GetComponent<NetworkedTransform>();
					_isNetTransformCached = true;
				}
				return _cachedNetTransform;
			}
		}
		private NetworkedTransform _cachedNetTransform;
		private bool _isNetTransformCached;

		[SerializeField]
		private UpdateMethod _poseUpdateMethod = UpdateMethod.FixedUpdate;

		/// <summary>
		/// Sets up Source in networking.
		/// </summary>
		protected override void NetworkStart() {
			base.NetworkStart();
			
			// Only the owner reads a physical controller; other clients get the pose from the
			// network, so their input component is destroyed and the cached reference cleared so
			// later reads fetch it again.
			if (!IsOwner && Source != null) {
				Destroy((MonoBehaviour)Source);
				_source = null;
			}
		}

		/// <summary>
		/// Checks if owner and if we have pose update mehtod set to be update
		/// </summary>
		protected override void Update() {
			base.Update();

			// Pose and sequences run only on the owner, because for other clients Source was
			// destroyed in NetworkStart and any pass-through call would fail.
			if (IsOwner) { // only update with owner
				if (_poseUpdateMethod == UpdateMethod.Update) {
					UpdatePose();
				}

				// Deal with any input sequences
				foreach (var sequence in _sequences) {
					// Only the button at the current index is watched, so pressing any other
					// button does not break a sequence; it only lets the timer run out.
					if (GetButton(sequence.CurrentButton).Down) {
						sequence.Clicked();
					}

					// A gap over SEQUENCE_TIMER after a partial match restarts the sequence.
					// Example: with presses at t=1.00 and t=1.25 the gap is 0.25 > 0.2, so the
					// second press does not count.
					if (Time.time - sequence.LastClickTime > SEQUENCE_TIMER && sequence.CurrentIndex > 0) {
						sequence.Reset();
					}
				}
			}
		}

		/// <summary>
		/// If pose update method is fixed referesh pose
		/// </summary>
		protected override void FixedUpdate() {
			base.FixedUpdate();

			// Only one of Update, FixedUpdate or LateUpdate applies the pose, as chosen by
			// _poseUpdateMethod, so it is never written twice in a frame.
			if (_poseUpdateMethod == UpdateMethod.FixedUpdate && IsOwner) {
				UpdatePose();
			}
		}

		private void LateUpdate() {
			if (_poseUpdateMethod == UpdateMethod.LateUpdate && IsOwner) {
				UpdatePose();
			}
		}

		/// <summary>
		/// Refreshes controller position
		/// </summary>
		private void UpdatePose() {
			ApplyPose(GetPose());
		}

		private void ApplyPose(PoseState pose) {
			// The pose is written in local space, so it is relative to the parent rig rather than
			// to the world.
			transform.localPosition = pose.Position;
			transform.localRotation = pose.Rotation;
		}

		/// <summary>
		/// Adds a <see cref="ControllerInputSequence"/> to be checked by Update
		/// </summary>
		public void RegisterSequence(Action callback, params ButtonId[] buttons) {
			// A sequence cannot be removed once added; an empty button array would make
			// CurrentButton index out of range on the next Update.
			_sequences.Add(new ControllerInputSequence(buttons, callback));
		}

		/// <summary>
		/// Checks for if the trackpad is being swiped
		/// </summary>
		/// <returns>VectorAxisState (1/-1 in x and y axis)</returns>
		public Vector2 GetSwype() {
			VectorAxisState state = GetVectorAxis(VectorAxisId.Trackpad);
			ButtonState touchState = GetButton(ButtonId.TrackpadTouch);

			// Can still register as Up even if just tapping
			if (touchState.Pressed && !touchState.Down && !touchState.Up) {
				return state.Delta;
			}

			return Vector2.zero;
		}

		#region IVRInputSource Pass Thrus

		/// <summary>
		/// Gets the ButtonState of the current ButtonId
		/// </summary>
		/// <param name="button">Button to check state for</param>
		public ButtonState GetButton(ButtonId button) {
			// The pass-throughs dereference Source directly and only work on the owner, while the
			// input component still exists.
			return Source.GetButton(button);
		}

		/// <summary>
		/// Gets the State for the current VectorAxis
		/// </summary>
		/// <param name="axis">Axis to check state of</param>
		public VectorAxisState GetVectorAxis(VectorAxisId axis) {
			return Source.GetVectorAxis(axis);
		}

		/// <summary>
		/// Gets the state of the current SingleAxis
		/// </summary>
		/// <param name="axis">Axis to check state for</param>
		public SingleAxisState GetSingleAxis(SingleAxisId axis) {
			return Source.GetSingleAxis(axis);
		}

		/// <summary>
		/// Gets the current pose for the VR device.
		/// </summary>
		public PoseState GetPose() {
			return Source.GetPose();
		}

		/// <summary>
		/// Send haptics to the source.
		/// </summary>
		/// <param name="profile"></param>
		public void TriggerHaptics(HapticsProfile profile) {
			Source.TriggerHaptics(profile);
		}

		#endregion

		#region ControllerInputSequences

		private readonly List<ControllerInputSequence> _sequences = new List<ControllerInputSequence>();

		#endregion

	}

	/// <summary>
	/// Profile that manages haptics state. Static profiles available at Weak, Med, and Strong.
	/// </summary>
	public struct HapticsProfile
	{
		public float Duration;	// Haptic duration
		public float Frequency;	// Haptic frequency
		public float Amplitude;	// Haptic amplitude

		/// <summary>
		/// These are static fields, not constants, so assigning to them changes the shared profile
		/// for every caller.
		/// </summary>
		public static HapticsProfile Weak = new HapticsProfile() {
			Duration = 0.01f,
			Frequency = 0.5f,
			Amplitude = 0.075f
		};

		public static HapticsProfile Med = new HapticsProfile() {
			Duration = 0.01f,
			Frequency = 0.5f,
			Amplitude = 0.2f
		};

		public static HapticsProfile Strong = new HapticsProfile() {
			Duration = 0.01f,
			Frequency = 0.5f,
			Amplitude = 0.75f
		};
	}
}
