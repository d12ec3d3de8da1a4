/*
 * Converts a Unity Color to and from JSON for Newtonsoft. WriteJson emits an object with the float
 * fields r, g, b and a, and ReadJson reads those same four keys back into a new Color. CanConvert
 * matches only the exact Color type.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace ELNERA.BaseUnity
{
    public class UnityColorConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var obj = new JObject();
            var col = (Color)value;
            obj.Add("r", col.r);
            obj.Add("g", col.g);
            obj.Add("b", col.b);
            obj.Add("a", col.a);
            obj.WriteTo(writer);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            // JObject.Load reads the whole object first, so key order in the JSON doesn't matter,
            // but all four keys must be present for the float casts.
            var obj = JObject.Load(reader);
            return new Color
            {
                r = (float)obj["r"], g = (float)obj["g"], b = (float)obj["b"], a = (float)obj["a"]
            };
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == ColorType;
        }

        private static readonly Type ColorType = typeof(Color);
    }
}
