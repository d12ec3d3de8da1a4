namespace ELNERA.BaseVR
{
	/// <summary>
	/// Holds the position and rotation of a transform.
	/// </summary>
	[System.Serializable]
	public struct TransformFrame
	{
		/// <summary>
		/// Fully qualified types because the file has no using directives.
		/// </summary>
		public UnityEngine.Vector3 Position;
		public UnityEngine.Quaternion Rotation;
	}
}
