using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace ELNERA.XRProj
{
    /// <summary>
    /// An edge of a clip item (its start, or its end when IsEnd): dragging it resizes the clip
    /// through the ClipDragAndDropManager.
    /// </summary>
    public class UIClipEdge : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public bool IsEnd;

        [Inject] private ClipDragAndDropManager _dragAndDrop;

        private UIClipItem Item => GetComponentInParent<UIClipItem>();

        public void OnBeginDrag(PointerEventData eventData) => _dragAndDrop.BeginScaleClip(Item);

        public void OnDrag(PointerEventData eventData) => _dragAndDrop.ScaleClip(eventData, IsEnd);

        public void OnEndDrag(PointerEventData eventData) => _dragAndDrop.EndScaleClip(Item);
    }
}
