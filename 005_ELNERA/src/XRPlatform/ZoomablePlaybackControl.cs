/*
 * Controls zoom and scrolling of a zoomable playback from UI: a slider bounded by _minZoom and
 * _maxZoom sets Playback.Zoom, scrollbars and pointer drags set Playback.NormalizedScroll, and
 * Update sizes the scrollbars and syncs their values back from the playback each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ELNERA.BaseUnity;

namespace ELNERA.XRPlatform
{
    public class ZoomablePlaybackControl : MediaPlaybackControl<IZoomableMediaPlayback>, IBeginDragHandler, IDragHandler, IPointerDownHandler
    {
        [SerializeField]
        private float _minZoom = 1f;
        [SerializeField]
        private float _maxZoom = 3f;
        [SerializeField]
        private Slider _zoomSlider;
        [SerializeField]
        private Scrollbar _verticalScrollBar;
        [SerializeField]
        private Scrollbar _horizontalScrollBar;
        private RectTransform _transform;

        private Vector2 _lastMousePos;
        private bool _canDrag;

        private void Awake() 
        {
            _transform = GetComponent<RectTransform>();
            _zoomSlider.minValue = _minZoom;
            _zoomSlider.maxValue = _maxZoom;
            _zoomSlider.onValueChanged.AddListener(value => Playback.Zoom = value);
            _verticalScrollBar.onValueChanged.AddListener(ChangeScroll);
            _horizontalScrollBar.onValueChanged.AddListener(ChangeScroll);
        }

        protected override void OnInit(IZoomableMediaPlayback playback)
        {
            // Resets the slider without firing its listener, so the playback's own zoom is left
            // unchanged.
            _zoomSlider.SetValueWithoutNotify(1f);
        }

        /// <summary>
        /// Both scrollbars use this handler and it reads both values, so either one pushes the full
        /// scroll vector.
        /// </summary>
        private void ChangeScroll(float a) => Playback.NormalizedScroll = new Vector2(_horizontalScrollBar.value, _verticalScrollBar.value);

        private void Update() 
        {
            // Per-axis ratio: a 400-wide viewport on 800-wide content gives 0.5, a half-length
            // handle; a ratio of 1 or more hides the bar.
            var size = Playback.GetViewportSize() / Playback.GetContentSize();
            var normalizedScroll = Playback.NormalizedScroll;

            UpdateScrollBar(_horizontalScrollBar, size.x, normalizedScroll.x);
            UpdateScrollBar(_verticalScrollBar, size.y, normalizedScroll.y);
        }

        private void UpdateScrollBar(Scrollbar bar, float size, float scroll)
        {
            var current = EventSystem.current.currentSelectedGameObject;
            bar.size = size;
            var go = bar.gameObject;
            go.SetActive(size < 1f);
            // The bar the user is operating is skipped so its value is not overwritten mid-drag,
            // and SetValueWithoutNotify keeps the sync from calling ChangeScroll back.
            if (current != go)
                bar.SetValueWithoutNotify(scroll);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            _lastMousePos = GetLocalPoint(eventData);
            _canDrag = true;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!_canDrag)
                return;
            if (!RectTransformUtility.RectangleContainsScreenPoint(_transform, eventData.position, eventData.enterEventCamera))
            {
                // Leaving the rectangle ends the drag until the next OnBeginDrag.
                _canDrag = false;
                return;
            }

            var point = GetLocalPoint(eventData);
            var diff = point - _lastMousePos;
            // The local delta is divided by the rect's GetSize() value and subtracted, so the
            // content follows the pointer: if that size is 200 wide, a 50 unit drag to the right
            // lowers scroll x by 0.25.
            diff /= _transform.GetSize();
            Playback.NormalizedScroll -= diff;
            _lastMousePos = point;
        }

        private Vector2 GetLocalPoint(PointerEventData eventData)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_transform, eventData.position, eventData.enterEventCamera, out var localPoint);
            return localPoint;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
        }
    }
}
