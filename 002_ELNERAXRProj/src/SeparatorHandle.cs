/*
 * A draggable separator between two ResizableContainers of a ResizablePanel. Pointer down with the
 * left button records the pair's combined size, each drag forwards the pointer and that size to
 * the panel's SeparatorMove, and PointerManager shows a drag cursor while the pointer is over the
 * handle. _dragging keeps the cursor from being released when the pointer leaves the handle in the
 * middle of a drag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ELNERA.XRProj
{
    public class SeparatorHandle : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
    {
        public ResizablePanel Panel;
        public ResizableContainer Element1;
        public ResizableContainer Element2;

        private Vector2 _size;
        private LayoutElement _element;
        private bool _dragging;
        private Texture2D _dragCursor;

        public LayoutElement Element
        {
            get
            {
                if (_element == null)
                {
                    _element = GetComponent<LayoutElement>();
                }

                return _element;
            }
        }

        /// <summary>
        /// Write-only; sets minimum and preferred size on both axes, so the handle is a fixed
        /// square of this size in whichever direction the panel lays out.
        /// </summary>
        public float Width
        {
            set => Element.preferredHeight = Element.minHeight = Element.preferredWidth = Element.minWidth = value;
        }

        private void Awake()
        {
            _dragCursor = Resources.Load<Texture2D>("ResizablePanel/DragCursor_TEX");
        }

        /// <summary>
        /// Checks the transform first, since this may be called while the handle's object is being
        /// destroyed.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            if (transform)
            {
                transform.SetSiblingIndex(index);
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
        }

        public void OnEndDrag(PointerEventData eventData)
        {
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }

            Panel.SeparatorMove(eventData, _size, Element1, Element2);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }

            PointerManager.UseCursor(this, _dragCursor);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (!_dragging && PointerManager.CanUseCursor(this))
            {
                PointerManager.ReleaseCursor(this);
            }
        }

        /// <summary>
        /// The size is taken only when this handle currently owns the cursor, so a drag started
        /// elsewhere does not reuse a stale total.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            
            if (PointerManager.CanUseCursor(this))
            {
                _dragging = true;
                _size = Element1.Transform.rect.size + Element2.Transform.rect.size;
            }
        }

        /// <summary>
        /// Always ends the drag, but releases the cursor only if this handle still owns it.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            _dragging = false;
            if (PointerManager.CanUseCursor(this))
            {
                PointerManager.ReleaseCursor(this);
            }
        }
    }
}
