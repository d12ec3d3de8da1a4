// Stand-in for Unity's making of scripts: a script whose constructors all take arguments is still
// made, without them; the engine's own base classes are initialized as usual.
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public partial class GameObject
    {
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private static Component CreateComponent(Type type)
        {
            if (type.GetConstructor(AnyInstance, Type.EmptyTypes) != null) return (Component)Activator.CreateInstance(type, true);
            var component = (Component)RuntimeHelpers.GetUninitializedObject(type);
            var baseType = type.BaseType;
            while (baseType.GetConstructor(AnyInstance, Type.EmptyTypes) == null) baseType = baseType.BaseType;
            baseType.GetConstructor(AnyInstance, Type.EmptyTypes).Invoke(component, null);
            return component;
        }
    }
}
