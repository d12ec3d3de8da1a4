using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using Newtonsoft.Json;
using UnityEngine;

namespace ELNERA.XRSerializer
{
    public static class SerializationUtils
    {
        private const BindingFlags InstanceMembers =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Dictionary<Type, MemberInfo[]> _membersCache = new Dictionary<Type, MemberInfo[]>();

        /// <summary>
        /// The shared JSON settings: type names where the declared type is not enough (the entries of
        /// a saved tree), and the Unity math and colour forms. Set once at start-up, before the first
        /// scene loads.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        public static void InitJsonSettings()
        {
            JsonConvert.DefaultSettings = () => new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto,
                Converters = { UnityMathConverter.Instance, new UnityColorConverter() }
            };
        }

        /// <summary>
        /// The members saved for a type, the way Unity picks them: public fields and fields marked
        /// [SerializeField], and properties marked [SerializeProperty] or [SerializeField]. Fields that
        /// are static, readonly, [NonSerialized] or [IgnoreField] are left out, and so are members
        /// holding a Unity object that is neither an XR component nor an asset. Base members come
        /// first; the engine's own base classes add none.
        /// </summary>
        public static IEnumerable<MemberInfo> GetSerializableMembers(this Type type)
        {
            lock (_membersCache)
            {
                if (!_membersCache.TryGetValue(type, out var members))
                {
                    members = CollectSerializableMembers(type);
                    _membersCache[type] = members;
                }

                return members;
            }
        }

        public static MemberInfo GetSerializableMember(Type type, string name)
        {
            return type.GetSerializableMembers().FirstOrDefault(m => m.Name == name);
        }

        /// <summary>
        /// Any field or property of that name, public or not, declared by the type or one of its
        /// bases.
        /// </summary>
        public static MemberInfo DeepGetMember(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var member = (MemberInfo)t.GetField(name, InstanceMembers) ?? t.GetProperty(name, InstanceMembers);
                if (member != null)
                {
                    return member;
                }
            }

            return null;
        }

        private static MemberInfo[] CollectSerializableMembers(Type type)
        {
            var hierarchy = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && !IsUnityType(t); t = t.BaseType)
            {
                hierarchy.Insert(0, t);
            }

            var result = new List<MemberInfo>();
            foreach (var t in hierarchy)
            {
                foreach (var member in t.GetMembers(InstanceMembers).OrderBy(m => m.MetadataToken))
                {
                    if (!IsSerializable(member))
                    {
                        continue;
                    }

                    // A member declared again further down replaces the one it hides.
                    result.RemoveAll(m => m.Name == member.Name);
                    result.Add(member);
                }
            }

            return result.ToArray();
        }

        private static bool IsSerializable(MemberInfo member)
        {
            switch (member)
            {
                case FieldInfo field:
                    if (field.IsStatic || field.IsInitOnly || field.IsLiteral ||
                        field.IsDefined(typeof(NonSerializedAttribute)) ||
                        field.IsDefined(typeof(IgnoreFieldAttribute)) ||
                        field.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute)))
                    {
                        return false;
                    }

                    return (field.IsPublic || field.IsDefined(typeof(SerializeField)) ||
                            field.IsDefined(typeof(SerializePropertyAttribute))) && IsStorable(field.FieldType);
                case PropertyInfo property:
                    return (property.IsDefined(typeof(SerializePropertyAttribute)) ||
                            property.IsDefined(typeof(SerializeField))) &&
                           property.CanRead && property.CanWrite &&
                           property.GetIndexParameters().Length == 0 && IsStorable(property.PropertyType);
                default:
                    return false;
            }
        }

        private static bool IsStorable(Type type)
        {
            return !typeof(UnityEngine.Object).IsAssignableFrom(type) || type.IsReference();
        }

        /// <summary>
        /// MonoBehaviour, ScriptableObject and the other engine classes a saved type derives from.
        /// </summary>
        private static bool IsUnityType(Type type)
        {
            return type.Namespace != null && type.Namespace.StartsWith("UnityEngine") &&
                   typeof(UnityEngine.Object).IsAssignableFrom(type);
        }
    }
}
