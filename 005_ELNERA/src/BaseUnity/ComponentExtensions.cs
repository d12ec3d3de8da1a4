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
    }
}
