using UnityEngine;

namespace ELNERA.BaseVR
{
	public interface IPlayerController
	{
		/// <summary>
		/// Player's id in the room.
		/// </summary>
		int Id { get; }
		
		/// <summary>
		/// Player owner in the room.
		/// </summary>
		string OwnerId { get; }
		
		/// <summary>
		/// Player's name, can contain tag name
		/// </summary>
		string UserName { get; }

		/// <summary>
		/// The camera for a player's eyes.
		/// </summary>
		Camera Eye { get; }

		/// <summary>
		/// The head object from a player's Rig
		/// </summary>
		PlayerHead Head { get; }

		/// <summary>
		/// Reference to the transform from the top of Camera
		/// </summary>
		Transform EyeTransform { get; }
	}
}
