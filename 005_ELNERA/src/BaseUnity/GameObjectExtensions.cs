using UnityEngine;

namespace ELNERA.BaseUnity
{
    public static class GameObjectExtensions
    {
        /// <summary>
        /// The object's component of that type, added first when it has none.
        /// </summary>
        public static T GetOrCreateComponent<T>(this GameObject gameObject) where T : Component
        {
            var component = gameObject.GetComponent<T>();
            return component != null ? component : gameObject.AddComponent<T>();
        }
    }
}
