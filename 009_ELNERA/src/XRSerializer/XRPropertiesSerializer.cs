/*
 * Turns components into records of a type name plus a property map, and compares them with a
 * prefab's records to keep only overridden properties. CollectProperties calls BeforeSerialize
 * first, then reads every serializable member's current value into the map. TryGetDiff serializes
 * both sides and keeps the instance values that DeepEquals finds different.
 */
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Sirenix.Utilities;
using UnityEngine;

namespace ELNERA.XRSerializer
{
    public class XRPropertiesSerializer : MonoBehaviour
    {
        public static JsonSerializerSettings GetDefaultSettings()
        {
            var settings = JsonConvert.DefaultSettings();
            settings.ContractResolver = UnityLikeContractResolver.Instance;
            return settings;
        }

        public static SerializedComponentData SerializeComponent(object component)
        {
            // The assembly-qualified name lets Type.GetType find the type again during
            // deserialization.
            return new SerializedComponentData
            {
                ComponentType = component.GetType().AssemblyQualifiedName,
                SerializedProperties = CollectProperties(component)
            };
        }

        public static PropertyMap CollectProperties(object instance)
        {
            if (instance is IPropertiesSerializationCallbacks propertiesCB)
            {
                propertiesCB.BeforeSerialize();
            }

            var map = new PropertyMap();
            foreach (var member in instance.GetType().GetSerializableMembers())
            {
                // Values go into the map as live objects and are not converted to JSON here.
                map.Add(member.Name, member.GetMemberValue(instance));
            }

            return map;
        }

        public static bool TryGetDiff(IXRComponent reference, IXRComponent instance,
            out SerializedComponentData diff)
        {
            var instanceData = SerializeComponent(instance);
            if (reference == null)
            {
                diff = instanceData;
                return true;
            }

            return TryGetDiff(SerializeComponent(reference), instanceData, out diff);
        }

        public static bool TryGetDiff(SerializedComponentData prefabComponent,
            SerializedComponentData instanceComponent, out SerializedComponentData diff)
        {
            // For example, prefab {speed: 1, label: "a"} and instance {speed: 2, label: "a"} give
            // a diff holding only speed: 2 and return true. With nothing different,
            // SerializedProperties stays null and the result is false.
            diff = default;
            diff.ComponentType = prefabComponent.ComponentType;
            PropertyMap serProps = null;
            // Only keys present on the prefab side are checked.
            foreach (var propKey in prefabComponent.SerializedProperties.Keys)
            {
                var prefabPropVal = prefabComponent.SerializedProperties[propKey];
                var instancePropVal = instanceComponent.SerializedProperties[propKey];

                if (!EqualityUtils.DeepEquals(prefabPropVal, instancePropVal))
                {
                    serProps ??= new PropertyMap();
                    serProps.Add(propKey, instancePropVal);
                }
            }

            diff.SerializedProperties = serProps;
            return diff.SerializedProperties is { Count: > 0 };
        }
    }
}
