namespace ELNERA.BaseVR
{
	/// <summary>
	/// Supported updating methods
	/// </summary>
	public enum UpdateMethod
	{
		/// <summary>
		/// Selects which callback of VRController applies the pose.
		/// </summary>
		Update,
		FixedUpdate,
		LateUpdate
	}
}
