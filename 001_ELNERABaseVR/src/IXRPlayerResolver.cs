using UnityEngine;

namespace ELNERA.BaseVR
{
	public interface IXRPlayerResolver {
		/// <summary>
		/// Resolve which prefab space uses for player
		/// </summary>
		void Resolve(object playerData, out GameObject playerPrefab, out GameObject[] extraPrefabs);
	}
}
