/*
 * List item that shows one TransformFrame as a marker, placed along its parent by the frame's
 * normalized time. It is tinted with SelectedColor while the selection contains the frame. Pointer
 * and drag callbacks aren't handled here but are republished through the injected IEventSystem as
 * frame event objects carrying this item. ItemSetup subscribes to selection changes and Dispose
 * removes that subscription.
 */
using System;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using ELNERA.XRPlatform;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRProj
{
    public class UIFrameItem : ListViewItem<int, TransformFrame>, IPointerDownHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerUpHandler
    {
        public Color SelectedColor = Color.red;
        
        private Image _image;
        private Color _defaultColor;

        [Inject]
        private ITimelineSelection _selection;
        [Inject] private IEventSystem _eventSystem;

        public UIClipItem Clip { get; set; }
        public UIFrameList FrameList { get; set; }

        private Image Image
        {
            get
            {
                // The default color is cached on first access, before any tint is applied, so
                // deselecting restores the original color.
                if (_image == null)
                {
                    _image = GetComponent<Image>();
                    _defaultColor = _image.color;
                }
                return _image;
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            _selection.OnSelectionChanged -= SelectionChanged;
        }

        protected override void ItemSetup(TransformFrame data)
        {
            // Each setup adds a selection handler, and Dispose removes it again.
            _selection.OnSelectionChanged += SelectionChanged;
            UpdateSelection();
            Redraw();
        }

        public void Redraw()
        {
            // Both anchors are set to the same point at x = NormalizedTime, and a zero offset puts
            // the pivot there. For example, 0.25 places the item a quarter of the parent's width
            // in, keeping its current y anchor.
            Vector2 position = transform.anchorMin;
            position.x = Data.NormalizedTime;
            transform.anchorMin = transform.anchorMax = position;
            transform.anchoredPosition = Vector2.zero;
        }

        private void SelectionChanged(System.Collections.Generic.List<TimelineNode> selection, SelectionType selectionType)
        {
            UpdateSelection();
        }
        
        private void UpdateSelection()
        {
            Image.color = IsSelected() ? SelectedColor : _defaultColor;
        }

        private bool IsSelected()
        {
            return _selection.Contains(Data);
        }

        public void BeginDrag()
        {
            SetAsLast();
            Clip.SetAsLast();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Each event object wraps the pointer data and this item, so listeners can find the
            // frame through Data.
            _eventSystem.Invoke<OnFrameClickDown>(new OnFrameClickDown(eventData, this));
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            _eventSystem.Invoke<OnFrameClickUp>(new OnFrameClickUp(eventData, this));
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            _eventSystem.Invoke<OnFrameBeginDrag>(new OnFrameBeginDrag(eventData, this));
        }
        
        public void OnDrag(PointerEventData eventData)
        {
            _eventSystem.Invoke<OnFrameDrag>(new OnFrameDrag(eventData, this));
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            _eventSystem.Invoke<OnFrameEndDrag>(new OnFrameEndDrag(eventData, this));
        }
    }
}
