using UnityEngine;
using JetBrains.Annotations;
using System.Collections.Generic;
using Newtonsoft.Json;
using ELNERA.Core;
using System;
using Newtonsoft.Json.Linq;
using ELNERA.Core.VolEncryption;
using System.IO;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// Metadata class encapsulates any kind of information attached to a corresponding asset.
    /// </summary>
    public class AssetMetadata
    {
        private string _name;

        /// <summary>
        /// Returns the unique identifier of the represented asset. This value should be provided by the assets and should not change.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// The name of the file/asset on the file system. This also determines the asset type by the extension of the file.
        /// </summary>
        public string Name
        {
            get => _name;
            set
            {
                // Rejects invalid names before storing, so Name keeps its last valid value.
                if (!FileUtils.CheckFileNameIsValid(value))
                {
                    throw new Exception(value + " is not a valid file name");
                }
                _name = value;
            }
        }


        [JsonIgnore]
        public string Extension => Path.GetExtension(Name).ToLower();

        /// <summary>
        /// A list of characteristic names the asset depends on. (i.e. "RawData", "Thumbnail")
        /// during serialization and deserialization.
        /// </summary>
        [CanBeNull]
        public HashSet<string> Dependencies { get; set; } = new HashSet<string>();


        /// <summary>
        /// A key-value pair
        /// </summary>
        [CanBeNull]
        public PropertyMap ExtraProperties { get; set; } = new PropertyMap();

        /// <summary>
        /// Set freely, and not checked by this class.
        /// </summary>
        public int SerializedVersion { get; set; }

        public AssetMetadata(string id, string name)
        {
            Id = id; Name = name;
        }
        /// <summary>
        /// Generates a fresh id.
        /// </summary>
        public AssetMetadata(string name) : this(GuidUtils.NewGuid(), name) { }
        /// <summary>
        /// Leaves Name null, so that a serializer can fill it in.
        /// </summary>
        public AssetMetadata() { }

        public T GetProperty<T>(string propName, T @default)
        {
            T result;
            return TryGetProp(propName, out result) ? result : @default;
        }

        public bool TryGetProp<T>(string propName, out T result)
        {
            result = default;
            object value = null;
            // A null map counts as "not found" rather than an error.
            bool has = ExtraProperties != null && ExtraProperties.TryGetValue(propName, out value);
            if (has)
            {
                // Values deserialized from JSON arrive as JTokens and need ToObject for conversion
                // to T.
                if (value is JToken jt) { result = jt.ToObject<T>(); return has; }

                result = TypeUtils.ConvertValue<T>(value);
            }
            return has;
        }

        public void AddProp(string propName, object value)
        {
            if (ExtraProperties == null)
                ExtraProperties = new PropertyMap();

            // Dictionary.Add throws when the key already exists.
            ExtraProperties.Add(propName, value);
        }
    }

    /// <summary>
    /// Values are written without type names, so complex values come back as JTokens.
    /// </summary>
    [JsonDictionary(ItemTypeNameHandling = TypeNameHandling.None)]
    public class PropertyMap : Dictionary<string, object>
    {
    }
}
