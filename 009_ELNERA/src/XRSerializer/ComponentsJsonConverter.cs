using System;
using ELNERA.XRProjBase;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ELNERA.XRSerializer
{
    /// <summary>
    /// Writes a reference to an XR component as the serialization id of its object,
    /// {"RefId": "…"}, which JsonRefsResolver turns back into the component once the tree exists.
    /// A component without an id (a destroyed one, or one on an ignored object) is written as null.
    /// </summary>
    public class ComponentsJsonConverter : JsonConverter
    {
        public const string REF_ID = "RefId";

        public override bool CanRead => false;

        public override bool CanConvert(Type objectType)
        {
            return objectType.IsComponent();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value is UnityEngine.Object unityObject && unityObject == null ||
                !((IXRComponent)value).TryGetSerializationId(out var id))
            {
                writer.WriteNull();
                return;
            }

            new JObject { { REF_ID, id } }.WriteTo(writer);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            throw new NotSupportedException("Component references are read by JsonRefsResolver.");
        }
    }
}
