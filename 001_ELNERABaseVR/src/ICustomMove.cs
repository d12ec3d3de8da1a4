using UnityEngine.EventSystems;

namespace ELNERA.BaseVR
{
	/// <summary>
	/// Interface to adjust navigation of focused gameobject for navigation events
	/// </summary>
	public interface ICustomMove
	{
		/// <summary>
		/// Performs navigation events on selected object
		/// </summary>
		/// <param name="data">Parameter for navigation event, also contains target to adjust navigation on (eventData.selectedObject)</param>
		/// <returns>True if event should not be blocked and stop processing. Otherwise false</returns>
		bool Move(AxisEventData data);
	}
}
