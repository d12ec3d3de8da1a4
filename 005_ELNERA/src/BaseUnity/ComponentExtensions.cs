using UnityEngine;

namespace ELNERA.BaseUnity
{
    public static class ComponentExtensions
    {
        /// <summary>
        /// Adds the component to the component's GameObject.
        /// </summary>
        public static T AddComponent<T>(this Component component) where T : Component
        {
            return component.gameObject.AddComponent<T>();
        }

        /// <summary>
        /// Adds a component of the type to the component's GameObject.
        /// </summary>
        public static Component AddComponent(this Component component, System.Type type)
        {
            return component.gameObject.AddComponent(type);
        }

        /// <summary>
        /// The first T on the component's direct children, not on the object itself nor deeper.
        /// </summary>
        public static T GetComponentInChildrenNonRecursive<T>(this Component component) where T : Component
        {
            foreach (Transform child in component.transform)
            {
                if (child.TryGetComponent<T>(out var found)) return found;
            }

            return null;
        }
    }
}
