using UnityEngine;

namespace ELNERA.BaseVR
{
	/// <summary>
	/// Checks an interactible input state (such as pointerClick or grab events) from VRPointer
	/// </summary>
	public enum ButtonId
	{
		Action,
		Trackpad,
		TrackpadTouch,
		Menu,
		Grip,
		Thumbstick
	}
	
	/// <summary>
	/// Defines where the hand icon is located and how it is looking
	/// </summary>
	public enum HandSide
	{
		/// <summary>
		/// The values are signs, -1 and 1, so they can be multiplied with mirrored offsets.
		/// </summary>
		Left = -1,
		Right = 1
	}

	/// <summary>
	/// Holds states for hand models. This increases the clip count for the hand blend model for different props
	/// </summary>
	public enum HandState
	{
		Idle = 0,
		PenGrip = 1,
		GenericGrip = 2,
		ControllerGrip = 3,
		CameraGrip = 4,
		WireGrip = 5,
		HammerGrip = 6,
		BladeGrip = 7,
		PinchGrip = 8,
		Pointing = 9,
		/// <summary>
		/// Custom is -1 so it never clashes with an animator state index; it is also the fallback
		/// for unknown ints.
		/// </summary>
		Custom = -1
	}

	/// <summary>
	/// Supports Left and Right hands
	/// </summary>
	public enum VRHand
	{
		Left,
		Right
	}

	/// <summary>
	/// Checks axis changes from VRPointer
	/// Note: Polled once per Update or FixedUpdate
	/// </summary>
	public enum SingleAxisId
	{
		Trigger,
		Grip
	}

	/// <summary>
	/// Checks movements on two axis'. Left/Right (x) or Up/Down (y)
	/// </summary>
public enum VectorAxisId
{
    Trackpad,
    Thumbstick
}

	/// <summary>
	/// Transform offsets in 3D space
	/// </summary>
	public enum Vector3Id
	{
		Position,
		Velocity,
		AngularVelocity
	}

	/// <summary>
	/// Not used, but could be for quaternions in the future.
	/// </summary>
	public enum QuaternionId
	{
		Rotation
	}
}
