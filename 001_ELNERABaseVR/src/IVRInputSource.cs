namespace ELNERA.BaseVR
{
	/// <summary>
	/// Common interface for all platform-specific controller components.
	/// </summary>
	public interface IVRInputSource
	{
		/// <summary>
		/// The hand this source belongs to
		/// </summary>
		VRHand Hand { get; set; }

		/// <summary>
		/// Gets the state of the current button
		/// </summary>
		/// <param name="button">Button to check state for</param>
		ButtonState GetButton(ButtonId button);

		/// <summary>
		/// Gets the state of the current VectorAxis
		/// </summary>
		/// <param name="axis">Axis to check state for</param>
		VectorAxisState GetVectorAxis(VectorAxisId axis);

		/// <summary>
		/// Gets the state of the current SingleAxis
		/// </summary>
		/// <param name="axis">Axis to check state for</param>
		SingleAxisState GetSingleAxis(SingleAxisId axis);

		/// <summary>
		/// Gets the current Position and Rotation for the VR device.
		/// </summary>
		PoseState GetPose();

		/// <summary>
		/// Sends a haptics signal to the VR Device.
		/// </summary>
		/// <param name="profile">Holds profile info to create the haptic. Can create one on the fly, but there are default profiles provided.</param>
		void TriggerHaptics(HapticsProfile profile);
	}
}
