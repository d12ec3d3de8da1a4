using ELNERA.XRSerializer;
using UnityEngine;

namespace ELNERA.XRProjBase {
	/// <summary>
	/// This class collects the library prefabs during setup and registers them as assets.
	/// </summary>
	public class LibraryManager : MonoBehaviour {
		public LibraryObject[] Objects;

		public XRAssetContainer Assets { get; } = new XRAssetContainer();

		private void Awake() {
			Init();
		}

		/// <summary>
		/// Each prefab is cloned under this manager and registered by its LibraryId, which becomes
		/// asset id, name and clone name. Two prefabs with the same id collide in the container.
		/// </summary>
		public void Init() {
			foreach (var obj in Objects) {
				// Create a clone of the original to avoid changes it.
				var clone = Instantiate(obj.gameObject, transform);
				clone.name = obj.GetLibraryId();
				clone.GetComponent<UnityPrefabSerialization>().PreparePrefab();

				// Create the appropriate asset for the GameObject
				var asset = new XRPrefabAsset(clone);
				var id = obj.GetLibraryId();
				asset.AssetId = id;
				asset.Name = id;
				Assets.Add(id, asset);
			}
			// Registered once after all clones exist; DeInit removes the whole container.
			XRAssetDatabase.AddAssetContainer(Assets);
		}

		public void DeInit() {
			XRAssetDatabase.RemoveAssetContainer(Assets);
		}

		private void OnDestroy() {
			DeInit();
		}
	}
}
