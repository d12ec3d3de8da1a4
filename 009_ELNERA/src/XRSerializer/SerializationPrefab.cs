/*
 * Marks a GameObject as the template of an XRPrefabAsset and produces instances of it.
 * CreateInstance clones the template and strips any prefab and instance markers from the copy. It
 * then tags the copy with a new SerializationPrefabInstance pointing back here and links each
 * copied node's SerializationObject to its template counterpart.
 */
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRSerializer
{
    public class SerializationPrefab : MonoBehaviour
    {
        public XRPrefabAsset Asset { get; private set; }
        public string AssetId => Asset.AssetId;

        public void Init(XRPrefabAsset asset)
        {
            Asset = asset;
        }

        public GameObject CreateInstance()
        {
            var clone = gameObject.CreateClone();
            foreach (var serPrefabInstance in clone.GetComponentsInChildren<SerializationPrefabInstance>())
            {
                DestroyImmediate(serPrefabInstance);
            }

            DestroyImmediate(clone.GetComponent<SerializationPrefab>());

            var prefabInstance = clone.AddComponent<SerializationPrefabInstance>();
            prefabInstance.Init(this);
            InitializeInstance(prefabInstance, transform, clone.transform);
            return clone;
        }

        private void InitializeInstance(SerializationPrefabInstance instance, Transform prefabNode,
            Transform instanceNode)
        {
            if (prefabNode.TryGetSerializationObject(out var prefabSerObj))
            {
                instanceNode.gameObject.GetOrCreateComponent<SerializationObject>()
                    .InitializeInstance(instance, prefabSerObj);
            }

            // Walks both trees by child index, so it relies on the clone having the same child
            // count and order as the template.
            for (var i = 0; i < prefabNode.childCount; i++)
            {
                InitializeInstance(instance, prefabNode.GetChild(i), instanceNode.GetChild(i));
            }
        }
    }
}
