using System.Collections.Generic;
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRSerializer
{
    public static class SerializationGameObjectExtensions
    {
        /// <summary>
        /// Every serialization object in the tree, inactive ones included, by its id.
        /// </summary>
        public static SerializationMap GetSerializationMap(this GameObject root)
        {
            var map = new SerializationMap();
            foreach (var serObj in root.GetComponentsInChildren<SerializationObject>(true))
            {
                map[serObj.Guid] = serObj;
            }

            return map;
        }

        /// <summary>
        /// The nodes of a prefab instance by the id of the prefab node each was cloned from.
        /// </summary>
        public static SerializationMap GetInstanceMap(this GameObject instanceRoot)
        {
            var instance = instanceRoot.GetComponent<SerializationPrefabInstance>();
            var map = new SerializationMap();
            foreach (var serObj in instanceRoot.GetComponentsInChildren<SerializationObject>(true))
            {
                if (serObj.IsInstance(out var data) && data.PrefabInstance == instance)
                {
                    map[data.Reference.Guid] = serObj;
                }
            }

            return map;
        }

        /// <summary>
        /// The serialization objects of the tree, root first and depth first, each object given one
        /// if it has none. Objects marked SerializationIgnore are skipped with their children.
        /// </summary>
        public static List<SerializationObject> GetSerializationObjects(this GameObject root)
        {
            var list = new List<SerializationObject>();
            AddSerializationObjects(root.transform, list);
            return list;
        }

        private static void AddSerializationObjects(Transform node, List<SerializationObject> list)
        {
            if (!node.TryGetSerializationObject(out var serObj))
            {
                return;
            }

            list.Add(serObj);
            for (var i = 0; i < node.childCount; i++)
            {
                AddSerializationObjects(node.GetChild(i), list);
            }
        }

        /// <summary>
        /// A copy of the tree whose serialization objects get new ids, so the copy can be saved beside
        /// the original.
        /// </summary>
        public static GameObject CreateClone(this GameObject original)
        {
            var clone = Object.Instantiate(original);
            foreach (var serObj in clone.GetComponentsInChildren<SerializationObject>(true))
            {
                serObj.Guid = SerializationObject.NewGuid();
            }

            return clone;
        }

        /// <summary>
        /// True for an object that lives in a loaded scene, false for a prefab or other asset.
        /// </summary>
        public static bool IsSceneObject(this GameObject gameObject)
        {
            return gameObject.scene.IsValid();
        }
    }
}
