/*
 * Passes each spawn request to the child Write3DStrokePool whose GameObject name equals the tag.
 */
using UnityEngine;

namespace ELNERA.BaseVR {
	/// <summary>
	/// The early execution order fills _pools before default-order scripts run.
	/// </summary>
	[DefaultExecutionOrder(-500)]
	public class StrokePoolService : MonoBehaviour {
		private Write3DStrokePool[] _pools;

		private void Awake() => _pools = GetComponentsInChildren<Write3DStrokePool>();

		/// <summary>
		/// For an unmatched tag FindPool returns null and this call throws.
		/// </summary>
		public Stroke3D Spawn(string strokeTag, Vector3 position, Quaternion rotation) => FindPool(strokeTag).Spawn(position, rotation);

		private Write3DStrokePool FindPool(string strokeTag) {
			foreach (var pool in _pools) {
				if (pool.name == strokeTag)
					return pool;
			}

			return null;
		}
	}
}
