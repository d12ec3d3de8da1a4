// Stand-in for the rest of Unity's ExecuteEvents that an input module sends (enter, exit, up, drags,
// moves), the move handler interface, and the lookup of the object up the hierarchy that takes an event.
namespace UnityEngine.EventSystems
{
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }

    public static partial class ExecuteEvents
    {
        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, e) => h.OnPointerEnter((PointerEventData)e);
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, e) => h.OnPointerExit((PointerEventData)e);
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, e) => h.OnPointerUp((PointerEventData)e);
        public static EventFunction<IBeginDragHandler> beginDragHandler { get; } = (h, e) => h.OnBeginDrag((PointerEventData)e);
        public static EventFunction<IDragHandler> dragHandler { get; } = (h, e) => h.OnDrag((PointerEventData)e);
        public static EventFunction<IEndDragHandler> endDragHandler { get; } = (h, e) => h.OnEndDrag((PointerEventData)e);
        public static EventFunction<IMoveHandler> moveHandler { get; } = (h, e) => h.OnMove((AxisEventData)e);

        /// <summary>The first object up the hierarchy with an active component that takes the event.</summary>
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (var t = root != null ? root.transform : null; t != null; t = t.parent)
            {
                foreach (var c in t.GetComponents<T>())
                {
                    if (!(c is Behaviour b) || b.isActiveAndEnabled) return t.gameObject;
                }
            }
            return null;
        }
    }
}
