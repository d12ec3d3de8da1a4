using System;

namespace ELNERA.BaseVR
{
	/// <summary>
	/// Utility class for hand states
	/// </summary>
	public static class HandStateUtils
	{
		private static readonly Type EnumType = typeof(HandState);

		/// <summary>
		/// Converts an integer to a HandState
		/// </summary>
		/// <param name="value">Integer to convert</param>
		public static HandState GetStateFromInt(int value)
		{
			// Enum.IsDefined boxes the int; any undefined value, such as 10, maps to Custom (-1).
			return Enum.IsDefined(EnumType, value) ? (HandState)value : HandState.Custom;
		}
	}
}
