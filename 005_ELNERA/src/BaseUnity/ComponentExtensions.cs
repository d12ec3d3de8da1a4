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

        /// <summary>True when the component's GameObject has the tag; an empty tag matches nothing.</summary>
        public static bool MatchTag(this Component component, string tag)
        {
            return !string.IsNullOrEmpty(tag) && component.gameObject.CompareTag(tag);
        }
    }
}
