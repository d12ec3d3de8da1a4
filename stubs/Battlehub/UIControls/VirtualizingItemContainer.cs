// Stand-in for Battlehub UIControls' VirtualizingItemContainer: the row object that shows one item of a list or tree; it holds its item and selection and reports drags (a tree row also drops on the row it is let go over).
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Battlehub.UIControls
{
    public partial class VirtualizingItemContainer : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public static event Action<VirtualizingItemContainer, PointerEventData> BeginDrag;
        public static event Action<VirtualizingItemContainer, PointerEventData> Drag;
        public static event Action<VirtualizingItemContainer, PointerEventData> EndDrag;

        public object Item { get; set; }
        public bool IsSelected { get; set; }
        public bool CanDrag { get; set; }
        public bool CanEdit { get; set; }

        private void Awake()
        {
            AwakeOverride();
        }

        protected virtual void AwakeOverride() { }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (CanDrag) BeginDrag?.Invoke(this, eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (CanDrag) Drag?.Invoke(this, eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (!CanDrag) return;
            EndDrag?.Invoke(this, eventData);
            OnEndDragOverride(eventData);
        }
    }
}
