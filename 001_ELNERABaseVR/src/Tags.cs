namespace ELNERA.BaseVR
{
	/// <summary>
	/// Holds a collection of strings that are tag names to compare against a VR object
	/// </summary>
	public static class Tags
	{
		/// <summary>
		/// These must match the tag names defined in the Unity project exactly, because tag
		/// comparisons use these strings.
		/// </summary>
		public const string Interactable = "Interactable";
		
		public const string DontTeleport = "DontTeleport";
		
		public const string PlayerHead = "PlayerHead";
		
		public const string PlayerHand = "PlayerHand";

		public const string SceneUI = "SceneUI";
		
		public const string Home = "Home";
	}
}
