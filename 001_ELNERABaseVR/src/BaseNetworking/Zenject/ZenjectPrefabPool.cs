using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace ELNERA.BaseNetworking.Zenject
{
    /// <summary>
    /// Photon's prefab pool through Zenject: the prefab asked for by name (from ResourceCache, else
    /// from Resources) is copied by the container of the active scene, or by the given one when the
    /// scene has no context, so the copy is injected, and its GameObjectContext installed, before it
    /// wakes. The copy is handed back inactive: Photon sets up its views, then activates it.
    /// </summary>
    public class ZenjectPrefabPool : IPunPrefabPool
    {
        /// <summary>Prefabs by name, as in Photon's DefaultPool; filled from Resources on first use.</summary>
        public readonly Dictionary<string, GameObject> ResourceCache = new Dictionary<string, GameObject>();

        private readonly DiContainer _container;

        public ZenjectPrefabPool(DiContainer container)
        {
            _container = container;
        }

        public GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation)
        {
            if (!ResourceCache.TryGetValue(prefabId, out var prefab) || prefab == null)
            {
                prefab = Resources.Load<GameObject>(prefabId);
                if (prefab == null)
                {
                    Debug.LogError("ZenjectPrefabPool failed to load \"" + prefabId + "\". Make sure it's in a \"Resources\" folder.");
                    return null;
                }
                ResourceCache[prefabId] = prefab;
            }

            var active = prefab.activeSelf;
            prefab.SetActive(false);
            var copy = SceneContainer().InstantiatePrefab(prefab);
            prefab.SetActive(active);
            copy.transform.SetPositionAndRotation(position, rotation);
            return copy;
        }

        public void Destroy(GameObject gameObject)
        {
            Object.Destroy(gameObject);
        }

        private DiContainer SceneContainer()
        {
            var scene = SceneManager.GetActiveScene();
            var context = Object.FindObjectsOfType<SceneContext>().FirstOrDefault(c => c.gameObject.scene == scene && c.Initialized);
            return context != null ? context.Container : _container;
        }
    }
}
