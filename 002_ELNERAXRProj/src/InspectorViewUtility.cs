/*
 * Reflection helpers that decide which MonoBehaviour types the inspector may add to or remove from
 * an object. XRAddComponentMenuAttribute serves both as the opt-in marker and as the source of
 * each type's Dependences. A type is addable when all its dependences are already on the object. A
 * type is removable only when no other marked component there lists it as a dependence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.XRProj.AddComponent;
using ELNERA.XRProjBase;
using Sirenix.Utilities;
using UnityEngine;

namespace ELNERA.XRProj
{
    public static class InspectorViewUtility
    {
        public static IEnumerable<Type> GetAllComponents() => TypeUtils.GetAllTypes(typeof(MonoBehaviour), false).Where((type => type.GetCustomAttribute<XRAddComponentMenuAttribute>() != null));

        /// <summary>
        /// With several targets selected, removal is allowed only if every target allows it.
        /// </summary>
        public static bool CanRemoveComponent(this InspectorItem item) => item.GetTargets().All((t => CanRemoveComponent(item.Id, t.transform)));

        public static IEnumerable<Type> GetCompatibleComponentsFor(Transform transform) => TypeUtils.GetAllTypes(typeof(MonoBehaviour), false).Where((type => HasCompatibility(type, transform)));

        public static bool CanRemoveComponent(Type targetComponentType, Transform transform)
        {
            if (targetComponentType.GetCustomAttribute<XRAddComponentMenuAttribute>() == null) return false;
            // Unmarked types are never removable. Components of the target type itself are left
            // out unless hidden with HideAndDontSave. The method returns false if any remaining
            // marked component lists the type in its Dependences. For example, if B depends on A,
            // A cannot be removed while B is present.
            return transform.GetComponents<Component>().Where(component => component == null || component.hideFlags == HideFlags.HideAndDontSave || component.GetType() != targetComponentType).FilterSelect((component => component.GetType().GetCustomAttribute<XRAddComponentMenuAttribute>())).SelectMany((attribute => attribute.Dependences)).All((type => type != targetComponentType));
        }

        public static bool HasCompatibility(Type componentType, Transform transform)
        {
            var xrAddComponentMenuAttribute = componentType.GetCustomAttribute<XRAddComponentMenuAttribute>();
            if (xrAddComponentMenuAttribute == null) return false;
            if (xrAddComponentMenuAttribute.Dependences.IsNullOrEmpty()) return true;
            // Every dependence must already be on the same transform. For example, dependences
            // {A,B} with only A present returns false.
            if (xrAddComponentMenuAttribute.Dependences.All((type1 => transform.TryGetComponent(type1, out _)))) return true;
            return false;
        }

        /// <summary>
        /// A type is available only when it is compatible and the object does not already have it,
        /// so an existing component is not offered again.
        /// </summary>
        public static IEnumerable<AddComponentData> GetAllComponentsAsData(Transform target)
        {
            foreach (var componentsType in GetAllComponents())
                yield return new AddComponentData()
                {
                    ComponentName = componentsType.Name,
                    ComponentType = componentsType,
                    isAvailable = HasCompatibility(componentsType, target) && !target.TryGetComponent(componentsType, out _)
                };
        }

        /// <summary>
        /// Data.Component is cast to object[] and each element to Component. The cast throws if it
        /// holds anything else.
        /// </summary>
        public static Component[] GetTargets(this InspectorItem item) => ((object[]) item.Data.Component).Cast<Component>().ToArray();
    }
}
