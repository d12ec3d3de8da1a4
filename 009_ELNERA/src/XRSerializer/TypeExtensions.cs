/*
 * Classifies types for serialization, counting implementers of IXRComponent or IXRAsset as
 * references.
 */
using System;
using ELNERA.BaseUnity;

namespace ELNERA.XRSerializer
{
    public static class TypeExtensions
    {
        public static bool IsComponent(this Type type)
        {
            return typeof(IXRComponent).IsAssignableFrom(type);
        }

        public static bool IsAsset(this Type type)
        {
            return typeof(IXRAsset).IsAssignableFrom(type);
        }

        public static bool IsReference(this Type type)
        {
            return type.IsComponent() || type.IsAsset();
        }

        /// <summary>
        /// Strings, enums and primitives like int and float count as simple, and everything else,
        /// including structs such as Vector3, counts as complex.
        /// </summary>
        public static bool IsComplexType(this Type type)
        {
            return !type.IsPrimitive && type != typeof(string) && !type.IsEnum;
        }
    }
}
