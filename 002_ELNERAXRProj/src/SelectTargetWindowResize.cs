/*
 * Resizes a panel by dragging a handle: each drag step turns the pointer into the panel's local
 * space, adds horizontal movement to the width and downward movement to the height, clamps both to
 * MinSize and keeps the pointer for the next step.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace ELNERA.XRProj
{
    
    public class SelectTargetWindowResize : MonoBehaviour, IPointerDownHandler, IDragHandler
    {
        public RectTransform ParentPanel;
        public Vector2 MinSize = new Vector2(300, 300);

        private Vector2 _previousPointerPos;

        private void Start()
        {
            // The pointer handlers use ParentPanel directly, so with none assigned the component
            // switches itself off.
            if (ParentPanel == null)
                enabled = false;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(ParentPanel, eventData.position,
                eventData.pressEventCamera, out _previousPointerPos);
        }

        public void OnDrag(PointerEventData eventData)
        {
            var sizeDelta = ParentPanel.sizeDelta;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(ParentPanel, eventData.position,
                eventData.pressEventCamera, out var pointerPos);
            var positionToSize = pointerPos - _previousPointerPos;
            // Local y grows upward, so it is negated: dragging 20 units down and 10 right adds 10
            // to width and 20 to height.
            sizeDelta += new Vector2(positionToSize.x, -positionToSize.y);
            sizeDelta = new Vector2(
                Mathf.Max(sizeDelta.x, MinSize.x), 
                Mathf.Max(sizeDelta.y, MinSize.y)
            );
            ParentPanel.sizeDelta = sizeDelta;
            _previousPointerPos = pointerPos;
        }
    }

}
