/*
 * Defines the shapes of the serialized data: a collection of entries that are either plain objects
 * or prefab instances. A plain object is stored as a list of component records, each a type name
 * plus a property map. A prefab instance is stored as an asset id plus overrides. The file also
 * holds the id-to-SerializationObject map and the link between a prefab instance and a referenced
 * object.
 */
using System;
using System.Collections.Generic;
using ELNERA.BaseUnity;
using Newtonsoft.Json;
using UnityEngine;

namespace ELNERA.XRSerializer
{
    public class PrefabInstanceData : IXRObjectData
    {
        [SerializeProperty] public string AssetId { get; set; }

        /// <summary>
        /// Keys are reference ids within the instance, and each value lists the component overrides
        /// for that object.
        /// </summary>
        [SerializeProperty] public PrefabChanges Changes { get; set; } = new PrefabChanges();

        public void AddChange(string refId, List<SerializedComponentData> changes)
        {
            Changes.Add(refId, changes);
        }
    }

    public class PrefabChanges : Dictionary<string, List<SerializedComponentData>>
    {
    }

    [Serializable]
    public struct SerializationInstanceData
    {
        public SerializationPrefabInstance PrefabInstance;
        public SerializationObject Reference;

        public SerializationPrefab Prefab => PrefabInstance.Prefab;

        public string AssetId => Prefab.AssetId;

        public bool IsRoot()
        {
            return Prefab.gameObject == Reference.gameObject;
        }
    }

    public class SerializationMap : Dictionary<string, SerializationObject>
    {
    }

    public struct SerializedComponentData
    {
        [SerializeProperty] public string ComponentType { get; set; }

        [SerializeProperty] public PropertyMap SerializedProperties { get; set; }
    }

    public class SerializedObjectCollection : List<IXRObjectData>
    {
    }

    public class SerializedObjectData : List<SerializedComponentData>, IXRObjectData
    {
    }
}
