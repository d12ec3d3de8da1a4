/*
 * Draws a rubber-band selection rectangle over a UI area from pointer drag events and reports the
 * result. OnPointerDown records the start point. OnBeginDrag lets OnBeginDraw subscribers cancel
 * the drag and shows SelectionRect, OnDrag resizes it toward the cursor, and OnEndDrag hides it
 * and raises OnEndDraw with the rect in normalized coordinates of this RectTransform. The drawing
 * state lives only in SelectionRect's active flag. Overlaps tests a UI element against the current
 * rectangle in world space.
 */
using System;
using System.ComponentModel;
using ELNERA.BaseUnity;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Used to draw a selection rect in the viewport.
    /// The rect information is sent to <see cref="ViewportCameraInput"/> to select scene objects via mouse. 
    /// </summary>
    public class MouseRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler
    {
        public event Action<CancelEventArgs> OnBeginDraw;
        public event Action<Rect> OnEndDraw;

        private readonly Vector3[] _corners = new Vector3[4];

        public RectTransform SelectionRect;

        /// <summary>
        /// The active flag is the drag state, so deactivating SelectionRect from anywhere else also
        /// ends a drag.
        /// </summary>
        private bool Dragging
        {
            get => SelectionRect.gameObject.activeSelf;
            set => SelectionRect.gameObject.SetActive(value);
        }

        private Vector2 _beginLocalPos;
        private Vector2 _beginScreenPos;
        private RectTransform _transform;

        private Camera _uiCamera;

        private void Awake()
        {
            this.Dragging = false;
            _transform = GetComponent<RectTransform>();

            _uiCamera = GetComponentInParent<Canvas>().worldCamera;
        }

        /// <summary>
        /// The start point is taken on press, because OnBeginDrag fires only after the pointer has
        /// moved past the drag threshold.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            _beginLocalPos = this.GetLocalPosition(eventData.position);
            _beginScreenPos = eventData.position;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (!PointerManager.CanUseCursor(this) ||
                eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }

            var args = new CancelEventArgs();
            OnBeginDraw?.Invoke(args);

            if (args.Cancel)
            {
                return;
            }

            this.Dragging = true;

            SelectionRect.anchoredPosition = _beginLocalPos;
            SelectionRect.transform.SetAsLastSibling();

            PointerManager.UseCursor(this);
            eventData.Use();
        }
        
        /// <summary>
        /// GetWorldCorners fills bottom-left, top-left, top-right and bottom-right, so this rect
        /// starts at the top-left corner and its height comes out negative; Overlaps passes
        /// allowInverse true so such rects still compare correctly.
        /// </summary>
        private Rect GetWorldRect(RectTransform rTransform)
        {
            rTransform.GetWorldCorners(_corners);

            var bottomLeft = (Vector2)_corners[1];
            var size = (Vector2)_corners[3] - bottomLeft;
            
            return new Rect(bottomLeft, size);
        }

        public bool Overlaps(RectTransform rTransform)
        {
            var selectionRect = this.GetWorldRect(this.SelectionRect);
            var rectTransformRect = this.GetWorldRect(rTransform);
            return selectionRect.Overlaps(rectTransformRect, true);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!this.Dragging)
            {
                return;
            }

            var mouseLocalPos = this.GetLocalPosition(eventData.position);
            var width = mouseLocalPos - _beginLocalPos;

            // calculate new expanding direction
            var pivot = SelectionRect.pivot;

            // Local y grows upward, so it is flipped before the pivots are picked. For example, a
            // start of (100, 50) and a cursor at (60, 20) give (-40, -30), which flips to (-40,
            // 30). x is negative, so pivot.x is 1; y is positive, so pivot.y is 1. The rect is 40
            // by 30 with its top-right corner at the start.
            width.y *= -1;

            for (var i = 0; i < 2; i++)
            {
                var negative = width[i] < 0;

                pivot[i] = (i + (negative ? 1 : 0)) % 2;
                width[i] = Mathf.Abs(width[i]);
            }

            SelectionRect.pivot = pivot;

            // update size
            this.SelectionRect.sizeDelta = width;

            eventData.Use();
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (!this.Dragging)
            {
                return;
            }

            this.Dragging = false;

            var beginPos = GetViewportPos(_beginScreenPos);
            var mousePos = GetViewportPos(Input.mousePosition);
            var sizeDelta = mousePos - beginPos;
            
            var rect = new Rect(beginPos.x, beginPos.y, sizeDelta.x, sizeDelta.y);
            OnEndDraw?.Invoke(rect);

            eventData.Use();
        }

        private Vector2 GetViewportPos(Vector2 position)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_transform, position, _uiCamera, out var pos);
            // Adds the rect height to the local y and divides by the rect size; for example,
            // height 400 and local y -100 give 0.75. The reported rect has negative width or
            // height when the drag goes left or down.
            pos.y = _transform.rect.height - pos.y * -1;
            pos /= _transform.rect.size;
            return pos;
        }

        private Vector2 GetLocalPosition(Vector2 position)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_transform, position, _uiCamera, out var pos);
            return pos;
        }
    }
}
