using System.Collections.Generic;
using System.Linq;
using ELNERA.XRProjBase;
using Newtonsoft.Json;
using UnityEngine;

namespace ELNERA.XRSerializer
{
    /// <summary>
    /// Writes a GameObject tree as the JSON that Deserializer reads: the root first, then its
    /// descendants depth first. A plain object is written with all its XR components; a prefab
    /// instance is written once, at its root, as its asset id and what differs from the prefab, node
    /// by node. Objects marked SerializationIgnore are left out with everything under them.
    /// </summary>
    public class Serializer
    {
        public string Serialize(GameObject root, out HashSet<string> dependencies)
        {
            var collection = new SerializedObjectCollection();
            Collect(root.transform, collection);
            if (collection.Count > 0)
            {
                DropRootParent(collection[0]);
            }

            var settings = XRPropertiesSerializer.GetDefaultSettings();
            settings.Converters.Add(new ComponentsJsonConverter());
            var assetConverter = new AssetJsonConverter();
            settings.Converters.Add(assetConverter);

            var json = JsonConvert.SerializeObject(collection, settings);
            dependencies = assetConverter.Dependencies;
            // A prefab instance depends on the asset it was made from.
            dependencies.UnionWith(collection.OfType<PrefabInstanceData>().Select(d => d.AssetId));
            return json;
        }

        private static void Collect(Transform node, SerializedObjectCollection collection)
        {
            if (!node.TryGetSerializationObject(out var serObj))
            {
                return;
            }

            if (!serObj.IsInstance(out var instanceData))
            {
                collection.Add(CollectObject(node.gameObject));
            }
            else if (instanceData.IsRoot())
            {
                collection.Add(CollectPrefabInstance(instanceData.PrefabInstance));
            }

            // Nodes inside an instance are written with it; objects added under them are walked on.
            for (var i = 0; i < node.childCount; i++)
            {
                Collect(node.GetChild(i), collection);
            }
        }

        private static SerializedObjectData CollectObject(GameObject gameObject)
        {
            var data = new SerializedObjectData();
            foreach (var component in GetXRComponents(gameObject))
            {
                data.Add(XRPropertiesSerializer.SerializeComponent(component));
            }

            return data;
        }

        private static PrefabInstanceData CollectPrefabInstance(SerializationPrefabInstance instance)
        {
            var data = new PrefabInstanceData { AssetId = instance.AssetId };
            foreach (var serObj in instance.GetComponentsInChildren<SerializationObject>(true))
            {
                if (!serObj.IsInstance(out var nodeData) || nodeData.PrefabInstance != instance)
                {
                    continue;
                }

                var changes = new List<SerializedComponentData>();
                foreach (var component in GetXRComponents(serObj.gameObject))
                {
                    // A component the prefab node does not have is written whole.
                    var reference = nodeData.Reference.GetComponent(component.GetType()) as IXRComponent;
                    if (XRPropertiesSerializer.TryGetDiff(reference, component, out var diff))
                    {
                        changes.Add(diff);
                    }
                }

                if (changes.Count > 0)
                {
                    data.AddChange(nodeData.Reference.Guid, changes);
                }
            }

            return data;
        }

        private static IEnumerable<IXRComponent> GetXRComponents(GameObject gameObject)
        {
            return gameObject.GetComponents<Component>().OfType<IXRComponent>();
        }

        /// <summary>
        /// The root's parent lies outside the saved tree, so it is not written.
        /// </summary>
        private static void DropRootParent(IXRObjectData rootData)
        {
            var components = rootData switch
            {
                SerializedObjectData obj => obj,
                PrefabInstanceData instance => instance.Changes.Values.FirstOrDefault(),
                _ => null
            };

            var serObjType = typeof(SerializationObject).AssemblyQualifiedName;
            foreach (var component in components ?? Enumerable.Empty<SerializedComponentData>())
            {
                if (component.ComponentType == serObjType)
                {
                    component.SerializedProperties?.Remove(nameof(SerializationObject.Parent));
                }
            }
        }
    }
}
