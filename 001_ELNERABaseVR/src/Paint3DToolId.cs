namespace ELNERA.BaseVR
{
	/// <summary>
	/// Identifiers for 3D paint tools
	/// </summary>
	public enum Paint3DToolId
	{
		/// <summary>
		/// The names are kept uppercase like the rest of the identifiers in this enum.
		/// </summary>
		PEN,
		ERASER,
		MEASURE,
	}
}
