using System;
using System.Collections.Generic;
using ELNERA.BaseUnity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ELNERA.XRSerializer
{
    /// <summary>
    /// Writes a reference to an asset as its id, {"AssetId": "…"}, and collects the ids written, the
    /// assets the saved data depends on. An asset that is not persistent is not saved with the
    /// project, so a reference to it is written as null.
    /// </summary>
    public class AssetJsonConverter : JsonConverter
    {
        public const string ASSET_ID = "AssetId";

        public HashSet<string> Dependencies { get; } = new HashSet<string>();

        public override bool CanRead => false;

        public override bool CanConvert(Type objectType)
        {
            return objectType.IsAsset();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var asset = (IXRAsset)value;
            if (value is UnityEngine.Object unityObject && unityObject == null || !asset.IsPersistent)
            {
                writer.WriteNull();
                return;
            }

            Dependencies.Add(asset.AssetId);
            new JObject { { ASSET_ID, asset.AssetId } }.WriteTo(writer);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            throw new NotSupportedException("Asset references are read by JsonRefsResolver.");
        }
    }
}
