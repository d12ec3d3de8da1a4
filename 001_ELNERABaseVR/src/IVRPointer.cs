using UnityEngine;

namespace ELNERA.BaseVR
{
	/// <summary>
	/// Interface containing data that describes a Pointer. Implementation can vary from whether is a controller, stylus, position, mouse?
	/// </summary>
	public interface IVRPointer
	{
		/// <summary>
		/// Starting position for raycast ray
		/// </summary>
		Transform RayOrigin { get; }
		
		/// <summary>
		/// Maximum distance in front of ray to trigger a hit. 
		/// Used to hit things further away, or set to 0 if dont want far away things to trigger.
		/// </summary>
		float ClickDistance { get; }
		
		/// <summary>
		/// Implementation of action to perform when a hit occurs
		/// </summary>
		void OnHit(Vector3 point, Vector3 normal);
		
		/// <summary>
		/// Implementation of action to perform when a hit ends. Is implemented when a hit first occurs (0->1).
		/// </summary>
		void OnStopHit();

		/// <summary>
		/// If implemented, causes a 'buzz' in the controller for feedback.
		/// </summary>
		void SendHapticsFeedback();
	}
}
