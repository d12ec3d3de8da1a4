/*
 * Drags a window by a handle. At drag start it stores the offset between WindowRoot and the
 * pointer's world point on the root's rectangle, then keeps that offset on every drag event.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace ELNERA.XRProj
{
    public class DragWindow : MonoBehaviour, IBeginDragHandler, IDragHandler
    {
        public Transform WindowRoot;

        private Vector3 _beginDragOffset;

        void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
        {
            // Example: root at (100,50,0) and pointer at (120,40,0) give offset (-20,10,0); moving
            // the pointer to (200,40,0) puts the root at (180,50,0), keeping the grab point.
            _beginDragOffset = WindowRoot.position - GetPosition(eventData);
        }

        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            WindowRoot.position = GetPosition(eventData) + _beginDragOffset;
        }

        private Vector3 GetPosition(PointerEventData eventData)
        {
            // WindowRoot must be a RectTransform for this cast.
            RectTransformUtility.ScreenPointToWorldPointInRectangle((RectTransform)WindowRoot, eventData.position, eventData.enterEventCamera, out var result);
            return result;
        }
    }
}
