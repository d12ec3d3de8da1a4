/*
 * Writes stored property values onto components and plain objects by member name.
 * DeserializeComponent resolves the component type from its stored name, gets or adds that
 * component on the target and passes its property map to Deserialize. Deserialize sets one member
 * per entry through DeserializeField, then calls AfterDeserialize on objects that implement the
 * callback interface. When a JsonRefsResolver is given, JSON values it claims as references are
 * left for it to bind; the rest are deserialized or converted to the member's type at once.
 */
using System;
using System.Collections.Generic;
using ELNERA.BaseUnity;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Sirenix.Utilities;
using UnityEngine;

namespace ELNERA.XRSerializer
{
    public class XRPropertiesDeserializer
    {
        public static IXRComponent DeserializeComponent(SerializedComponentData data, GameObject instance,
            JsonRefsResolver refsResolver)
        {
            var compType = Type.GetType(data.ComponentType);
            // An unresolvable type name, or one that is not a component, makes the entry a no-op
            // that returns null.
            if (compType == null || !compType.IsComponent() || !typeof(Component).IsAssignableFrom(compType))
            {
                return null;
            }

            // An existing component of the type is reused, so prefab overrides update the
            // instance's own component instead of adding a duplicate.
            var comp = (IXRComponent)instance.GetComponent(compType);

            if (comp == null)
            {
                comp = (IXRComponent)instance.AddComponent(compType);
            }

            Deserialize(comp, data.SerializedProperties, refsResolver);

            return comp;
        }

        /// <summary>
        /// Sets values as they are, with no conversion or reference resolution. An unknown key
        /// is skipped, as in Deserialize.
        /// </summary>
        public static void ApplyProperties(object instance, PropertyMap props)
        {
            var instType = instance.GetType();
            foreach (var serializedProp in props)
            {
                var member = SerializationUtils.GetSerializableMember(instType, serializedProp.Key);
                if (member == null)
                {
                    continue;
                }

                member.SetMemberValue(instance, serializedProp.Value);
            }

            if (instance is IPropertiesSerializationCallbacks propCB)
            {
                propCB.AfterDeserialize();
            }
        }

        public static void Deserialize(object instance, PropertyMap serializedProperties,
            JsonRefsResolver refsResolver = null)
        {
            // A missing map does nothing, and AfterDeserialize is not called either.
            if (serializedProperties == null)
            {
                return;
            }

            foreach (var fieldData in serializedProperties)
            {
                DeserializeField(instance, fieldData, refsResolver);
            }

            // The callback runs once, after every field has been set, so it sees all loaded
            // values; reference fields claimed by the resolver were not set by this loop.
            if (instance is IPropertiesSerializationCallbacks propCB)
            {
                propCB.AfterDeserialize();
            }
        }

        private static void DeserializeField(object instance, KeyValuePair<string, object> fieldData,
            [CanBeNull] JsonRefsResolver refsResolver)
        {
            var instType = instance.GetType();
            var member = SerializationUtils.GetSerializableMember(instType, fieldData.Key);
            if (member == null)
            {
                return;
            }

            var memberType = member.GetReturnType();
            var hasRefs = refsResolver != null;

            var val = fieldData.Value;
            // Structured JSON values go to the resolver first; if it claims the field as a
            // reference, the member is left for it to fill.
            if (val is JToken token)
            {
                if (hasRefs && refsResolver.TryAddReferenceField(instance, member, token))
                {
                    return;
                }

                // Otherwise the token is round-tripped through its JSON text into the member's
                // declared type; when a resolver is present it also acts as the contract resolver
                // for this value.
                var settings = JsonConvert.DefaultSettings();
                if (hasRefs)
                {
                    settings.ContractResolver = refsResolver;
                }

                var refVal = JsonConvert.DeserializeObject(token.ToString(), memberType, settings);
                member.SetMemberValue(instance, refVal);
                return;
            }

            // A stored null clears the member, as the instance had cleared it.
            if (val == null)
            {
                member.SetMemberValue(instance, null);
                return;
            }

            // Plain values are converted to the member's type before assignment, for example a
            // number read as a long and set on an int member.
            var convertedVal = val.ConvertValue(memberType);
            member.SetMemberValue(instance, convertedVal);
        }
    }
}
