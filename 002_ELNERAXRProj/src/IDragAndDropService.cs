using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Carries dragged scene objects from where a drag starts to the drop area under the pointer
    /// when it ends.
    /// </summary>
    public interface IDragAndDropService
    {
        UnityEvent<DragData> OnBeginDrag { get; }
        UnityEvent OnEndDrag { get; }
        UnityEvent OnCancelDrag { get; }

        void BeginDrag(DragData dragData);
        void Drag(PointerEventData eventData);
        void EndDrag(PointerEventData eventData);
        void CancelDrag();
    }
}
