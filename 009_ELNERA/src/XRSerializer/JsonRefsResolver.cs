/*
 * References are read in two phases. While a tree is deserialized, members holding component or
 * asset references queue their raw JSON token in _pending instead of taking a value, either
 * through TryAddReferenceField or through the value provider that CreateProperty installs. Once
 * every object of the tree exists, ResolveReferences turns each token into a component found
 * through the SerializationMap or an asset from XRAssetDatabase, and sets it on its target.
 * ResolveReferences must therefore run after all objects are in the map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Sirenix.Utilities;
using UnityEngine;

namespace ELNERA.XRSerializer
{
    /// <summary>
    /// Holds the references met while a tree is read (component references by serialization id,
    /// asset references by asset id, alone or in an array or list) and sets them once every object
    /// exists. As a contract resolver it also catches the references inside nested values.
    /// </summary>
    public class JsonRefsResolver : UnityLikeContractResolver
    {
        /// <summary>
        /// Entries build up, in the order they were read, until ResolveReferences empties the list.
        /// </summary>
        private readonly List<PendingReference> _pending = new List<PendingReference>();

        /// <summary>
        /// Returns false for members whose type holds no references, leaving them for the caller to
        /// read normally.
        /// </summary>
        public bool TryAddReferenceField(object instance, MemberInfo member, JToken token)
        {
            if (!HoldsReferences(member.GetReturnType()))
            {
                return false;
            }

            _pending.Add(new PendingReference(instance, member, token));
            return true;
        }

        /// <summary>
        /// A reference whose object is not in the map, or whose asset is not registered, is set to
        /// null with a warning.
        /// </summary>
        public void ResolveReferences(SerializationMap map)
        {
            // The list is emptied before any value is set, so the next tree starts with no entries
            // even if a set throws part way.
            var pending = _pending.ToArray();
            _pending.Clear();
            foreach (var reference in pending)
            {
                // The member's declared type decides whether the token is read as one reference or
                // as a collection.
                var value = Resolve(reference.Token, reference.Member.GetReturnType(), map);
                reference.Member.SetMemberValue(reference.Target, value);
            }
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);
            if (HoldsReferences(property.PropertyType))
            {
                // The raw token is kept and recorded when the value would be set.
                property.Converter = TokenReader.Instance;
                // Replace makes the serializer hand the finished token to the setter rather than
                // filling an existing list in place, which would bypass the value provider.
                property.ObjectCreationHandling = ObjectCreationHandling.Replace;
                // The original provider is wrapped, so reads and non-token values still go through
                // it.
                property.ValueProvider = new PendingValueProvider(this, member, property.ValueProvider);
            }

            return property;
        }

        private static bool HoldsReferences(Type type)
        {
            // Example: SomeComponent, SomeComponent[] and List<SomeComponent> count, but a
            // dictionary of them does not.
            return type.IsReference() || (GetElementType(type)?.IsReference() ?? false);
        }

        private static Type GetElementType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetElementType();
            }

            // For a generic list, the first type argument is taken as the element type.
            return type.IsGenericType && typeof(IList).IsAssignableFrom(type)
                ? type.GetGenericArguments()[0]
                : null;
        }

        private static object Resolve(JToken token, Type type, SerializationMap map)
        {
            if (token == null || token.Type == JTokenType.Null)
            {
                return null;
            }

            if (type.IsReference())
            {
                return ResolveOne(token, type, map);
            }

            var elementType = GetElementType(type);
            // Each item resolves on its own, so one missing item becomes null in its slot.
            // Example: [{"RefId":"a"}, null] gives [component, null].
            var items = token.Select(item => ResolveOne(item, elementType, map)).ToList();
            if (type.IsArray)
            {
                // A typed array is built because the List<object> of items cannot be assigned to a
                // T[] member.
                var array = Array.CreateInstance(elementType, items.Count);
                for (var i = 0; i < items.Count; i++)
                {
                    array.SetValue(items[i], i);
                }

                return array;
            }

            // The list type needs a public parameterless constructor.
            var list = (IList)Activator.CreateInstance(type);
            items.ForEach(item => list.Add(item));
            return list;
        }

        private static object ResolveOne(JToken token, Type type, SerializationMap map)
        {
            if (token == null || token.Type == JTokenType.Null)
            {
                return null;
            }

            if (type.IsAsset())
            {
                // The result is kept only if it fits the member's type; otherwise null is
                // returned.
                var asset = XRAssetDatabase.FindAssetById((string)token[AssetJsonConverter.ASSET_ID]);
                return type.IsInstanceOfType(asset) ? asset : null;
            }

            var refId = (string)token[ComponentsJsonConverter.REF_ID];
            if (refId != null && map.TryGetValue(refId, out var serObj) && serObj != null)
            {
                // The id names an object, and the component of the requested type is taken from
                // it. References that share one id can therefore land on different components.
                var component = serObj.GetComponent(type);
                if (component != null)
                {
                    return component;
                }
            }

            // Reached for a missing RefId, an id absent from the map, a null map entry, or an
            // object without that component.
            Debug.LogWarning($"Reference \"{refId}\" to a {type.Name} could not be found");
            return null;
        }

        private readonly struct PendingReference
        {
            public readonly object Target;
            public readonly MemberInfo Member;
            public readonly JToken Token;

            public PendingReference(object target, MemberInfo member, JToken token)
            {
                Target = target;
                Member = member;
                Token = token;
            }
        }

        private class TokenReader : JsonConverter
        {
            /// <summary>
            /// A single stateless instance is shared by all reference properties.
            /// </summary>
            public static readonly TokenReader Instance = new TokenReader();

            public override bool CanWrite => false;

            public override bool CanConvert(Type objectType) => true;

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
                JsonSerializer serializer)
            {
                // The whole value is loaded from the reader, so the value provider receives a
                // JToken.
                return JToken.Load(reader);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Records a token handed to a reference member instead of setting it. A nested struct is
        /// boxed while it is read, so a reference inside a struct is set on that box only.
        /// </summary>
        private class PendingValueProvider : IValueProvider
        {
            private readonly JsonRefsResolver _resolver;
            private readonly MemberInfo _member;
            private readonly IValueProvider _inner;

            public PendingValueProvider(JsonRefsResolver resolver, MemberInfo member, IValueProvider inner)
            {
                _resolver = resolver;
                _member = member;
                _inner = inner;
            }

            public void SetValue(object target, object value)
            {
                if (value is JToken token)
                {
                    // The inner setter is skipped; the member keeps its old value until
                    // ResolveReferences.
                    _resolver._pending.Add(new PendingReference(target, _member, token));
                    return;
                }

                // Values that are not tokens are set at once.
                _inner.SetValue(target, value);
            }

            public object GetValue(object target)
            {
                return _inner.GetValue(target);
            }
        }
    }
}
