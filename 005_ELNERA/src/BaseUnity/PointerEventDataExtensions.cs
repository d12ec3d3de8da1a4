using UnityEngine;
using UnityEngine.EventSystems;

namespace ELNERA.BaseUnity
{
    public static class PointerEventDataExtensions
    {
        /// <summary>
        /// Passes the event on to the first handler above the given object, as if the object did
        /// not take it.
        /// </summary>
        public static GameObject HierarchyForward<T>(this PointerEventData eventData, Transform from, ExecuteEvents.EventFunction<T> handler)
            where T : IEventSystemHandler
        {
            return from.parent != null ? ExecuteEvents.ExecuteHierarchy(from.parent.gameObject, eventData, handler) : null;
        }
    }
}
