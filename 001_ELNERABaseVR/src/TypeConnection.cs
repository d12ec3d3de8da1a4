namespace ELNERA.BaseVR
{
	/// <summary>
	/// Represents the state of how the user is connected to networking room
	/// </summary>
	public enum TypeConnection
	{
		/// <summary>
		/// CREATE and JOIN are room connections; OFFLINE means no room.
		/// </summary>
		CREATE,
		JOIN,
		OFFLINE
	}
}
