// Stand-in for Unity's serialization rules: which fields Unity stores (public or [SerializeField],
// not [NonSerialized]), used by Instantiate's copy, JsonUtility and Resources' ScriptableObject assets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    internal static class UnitySerialization
    {
        private static readonly Dictionary<Type, FieldInfo[]> FieldCache = new Dictionary<Type, FieldInfo[]>();

        private static readonly HashSet<Type> EngineCore = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform), typeof(GameObject), typeof(ScriptableObject)
        };

        /// <summary>
        /// The fields Unity stores for a type: public or [SerializeField] and not [NonSerialized]; the
        /// state of the stand-in engine's own components (UnityEngine and TMPro) is stored whole.
        /// </summary>
        public static FieldInfo[] Fields(Type type)
        {
            if (FieldCache.TryGetValue(type, out var fields)) return fields;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && !EngineCore.Contains(t); t = t.BaseType)
            {
                var standIn = IsStandInType(t);
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly && !standIn || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (f.IsPublic || standIn || f.IsDefined(typeof(SerializeField), true) || f.IsDefined(typeof(SerializeReference), true)) list.Add(f);
                }
            }

            return FieldCache[type] = list.ToArray();
        }

        public static bool IsStandInType(Type t)
        {
            var ns = t.Namespace ?? "";
            return ns == "UnityEngine" || ns.StartsWith("UnityEngine.") || ns == "TMPro";
        }

        /// <summary>Whether Unity stores a value of this type by value (copied on Instantiate).</summary>
        public static bool IsValueLike(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t.IsValueType;
        }

        /// <summary>Whether Unity stores an object of this class by value; a UnityEvent field (of any subclass) is each copy's own.</summary>
        public static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !typeof(Object).IsAssignableFrom(t) && (t.IsDefined(typeof(SerializableAttribute), false) || IsStandInType(t) || typeof(Events.UnityEventBase).IsAssignableFrom(t)) && !typeof(Delegate).IsAssignableFrom(t);
        }

        /// <summary>Copies a stored value; references to objects found in the map are pointed at their copies.</summary>
        public static object Copy(object value, Type declared, IDictionary<Object, Object> map)
        {
            if (value == null) return null;
            if (value is Object o) return map != null && map.TryGetValue(o, out var mapped) ? mapped : o;
            var type = value.GetType();
            if (type == typeof(string) || type.IsPrimitive || type.IsEnum) return value;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (var i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), type.GetElementType(), map), i);
                return copy;
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) list.Add(Copy(item, type.GetGenericArguments()[0], map));
                return list;
            }

            if (type.IsValueType || IsSerializableClass(type))
            {
                var copy = type.IsValueType ? value : CreateUninitialized(type);
                if (copy == null) return value;
                foreach (var f in Fields(type)) f.SetValue(copy, Copy(f.GetValue(value), f.FieldType, map));
                return copy;
            }

            return value;
        }

        public static object CreateUninitialized(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            }
        }

        public static void CopyFields(object from, object to, IDictionary<Object, Object> map)
        {
            foreach (var f in Fields(from.GetType())) f.SetValue(to, Copy(f.GetValue(from), f.FieldType, map));
        }

        /// <summary>JSON settings that read and write the fields Unity stores.</summary>
        public static JsonSerializerSettings Settings(JsonConverter objectConverter)
        {
            var settings = new JsonSerializerSettings { ContractResolver = new FieldsResolver(), ReferenceLoopHandling = ReferenceLoopHandling.Ignore, ObjectCreationHandling = ObjectCreationHandling.Replace };
            if (objectConverter != null) settings.Converters.Add(objectConverter);
            return settings;
        }

        private sealed class FieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return Fields(objectType).Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var c = base.CreateObjectContract(objectType);
                if (c.DefaultCreator == null && !objectType.IsAbstract) c.DefaultCreator = () => CreateUninitialized(objectType);
                return c;
            }
        }
    }

    /// <summary>Writes an object reference as its Resources path and loads it back from there.</summary>
    internal sealed class ResourceReferenceConverter : JsonConverter
    {
        /// <summary>
        /// In this stub a reference to any Object, including the root object given to ToJson or
        /// FromJson, is written as its Resources path string or as null, and is read back through
        /// Resources.Load. Unity's JsonUtility instead writes an Object field as an instance ID,
        /// and writes a MonoBehaviour or ScriptableObject root as its fields.
        /// </summary>
        public override bool CanConvert(Type objectType) { return typeof(Object).IsAssignableFrom(objectType); }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var token = JToken.Load(reader);
            return token.Type == JTokenType.String ? Resources.Load((string)token, objectType) : null;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var path = Resources.PathOf(value as Object);
            if (path == null) writer.WriteNull();
            else writer.WriteValue(path);
        }
    }

    public static partial class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, UnitySerialization.Settings(new ResourceReferenceConverter()));
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            // The converter also matches the root, so JSON for a type deriving from Object is read
            // here as a JSON object token and gives null. For a MonoBehaviour or ScriptableObject
            // type, Unity throws instead and points to FromJsonOverwrite.
            return JsonConvert.DeserializeObject(json, type, UnitySerialization.Settings(new ResourceReferenceConverter()));
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonConvert.PopulateObject(json, objectToOverwrite, UnitySerialization.Settings(new ResourceReferenceConverter()));
        }
    }
}
