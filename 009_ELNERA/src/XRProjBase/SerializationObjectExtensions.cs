/*
 * Finds the SerializationObject that carries a GameObject's serialization Guid, attaching one when
 * it is missing. Lookups create the component as a side effect unless the GameObject has a
 * SerializationIgnore, which is the only case where the GameObject overload returns false.
 */
using ELNERA.BaseUnity;
using ELNERA.XRSerializer;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    public static class SerializationObjectExtensions
    {
        public static bool TryGetSerializationObject(this Transform transform, out SerializationObject obj)
        {
            return transform.gameObject.TryGetSerializationObject(out obj);
        }

        public static bool TryGetSerializationObject(this GameObject gameObject, out SerializationObject obj)
        {
            obj = gameObject.GetComponent<SerializationObject>();
            if (!obj.IsRefNull())
            {
                return true;
            }

            // An existing SerializationObject wins over SerializationIgnore, because the ignore
            // marker only blocks adding a new one.
            if (gameObject.TryGetComponent(out SerializationIgnore _))
            {
                return false;
            }

            obj = gameObject.AddComponent<SerializationObject>();
            return true;
        }

        public static bool TryGetSerializationId(this IXRComponent component, out string serializationId)
        {
            // Components that aren't MonoBehaviours have no GameObject to look up, so they report
            // false with a null id.
            var comp = component as MonoBehaviour;
            serializationId = null;
            return comp != null && comp.gameObject.TryGetSerializationId(out serializationId);
        }

        public static bool TryGetSerializationId(this GameObject gameObject, out string serializationId)
        {
            var res = gameObject.TryGetSerializationObject(out var serObj);
            serializationId = res ? serObj.Guid : null;
            return res;
        }
    }
}
