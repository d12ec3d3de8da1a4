/*
 * Drives a scrollbar-style thumb that shows and edits which span of the timeline the grid
 * displays. Dragging the thumb, clicking its background, or dragging its left or right handle
 * writes the grid's TimeOffset and ScreenTimeWindow. ValidateGrid then pulls the offset back so
 * the window does not run past Duration. On OnUpdateGrid, the thumb's width and x are recomputed
 * from those values.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace ELNERA.XRProj
{
    public class TimelineScroll : MonoBehaviour, IBeginDragHandler, IDragHandler
    {
        public ScrollHandle LeftScroll, RightScroll;
        public ScrollHandleBackground Background;
        
        private ITimelineGrid _timelineGrid;
        private ITimelineDrawer _timelineDrawer;

        private RectTransform _transform;
        private RectTransform _background;

        private bool _isDragging;
        private float _deltaToStart;
        private Camera _lastDragCamera;

        private ITimelineDrawable Timeline => _timelineDrawer.Timeline;

        [Inject]
        public void Constructor(ITimelineGrid timelineGrid, ITimelineDrawer timelineDrawer)
        {
            _timelineGrid = timelineGrid;
            _timelineDrawer = timelineDrawer;
        }

        private void Awake()
        {
            _transform = GetComponent<RectTransform>();
            _background = Background.GetComponent<RectTransform>();
        }

        private void Start()
        {
            Background.OnClick += BackgroundClick;
            LeftScroll.OnDragEvent += LeftScrollDrag;
            RightScroll.OnDragEvent += RightScrollDrag;

            _timelineGrid.OnUpdateGrid += UpdateTimelineGrid;
        }

        private void Update()
        {
            if (!_isDragging)
            {
                return;
            }

            // OnDrag only starts the drag. The offset is recomputed here every frame from the raw
            // mouse position until the left button is released.
            if (Input.GetMouseButtonUp(0))
            {
                _isDragging = false;
                _lastDragCamera = null;
            }
            else
            {
                _timelineGrid.TimeOffset = InputToTimelineTime(Input.mousePosition, _lastDragCamera) - _deltaToStart;
                ValidateGrid();
            }
        }

        void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_transform, eventData.position, eventData.enterEventCamera, out Vector2 clickPoint);

            // Stores the grab point as a time within the visible window. Clicking 50 units into a
            // thumb 200 wide with a 10 s window gives 2.5, and Update subtracts it so the window
            // start does not jump to the cursor.
            _deltaToStart = clickPoint.x / _transform.sizeDelta.x * _timelineGrid.ScreenTimeWindow;
        }

        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            _isDragging = true;
            _lastDragCamera = eventData.enterEventCamera;
        }

        private float InputToTimelineTime(PointerEventData eventData)
        {
            return InputToTimelineTime(eventData.position, eventData.enterEventCamera);
        }

        private float InputToTimelineTime(Vector2 inputPos, Camera camera)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_background, inputPos, camera, out var point);
            // Clamping to the background width keeps the result between 0 and Duration. An x of
            // 300 on a background 600 wide with Duration 20 maps to 10.
            float x = Mathf.Clamp(point.x, 0, _background.rect.width);

            return Timeline.Duration * (x / _background.rect.width);
        }

        private void ValidateGrid()
        {
            // Only the end is corrected: setting the offset to Duration minus the window makes
            // EndTime land exactly on Duration.
            if (_timelineGrid.EndTime > Timeline.Duration)
            {
                _timelineGrid.TimeOffset = Timeline.Duration - _timelineGrid.ScreenTimeWindow;
            }
        }

        private void UpdateTimelineGrid()
        {
            if (Timeline == null || Timeline.Duration <= 0)
            {
                return;
            }

            Vector2 size = _transform.sizeDelta;
            // Width is the window's share of Duration times RectWidth, capped at the full width. A
            // 5 s window over 20 s on a rect 400 wide gives a thumb 100 wide.
            size.x = _timelineGrid.ScreenTimeWindow / Timeline.Duration <= 1 ? _timelineGrid.ScreenTimeWindow / Timeline.Duration * _timelineGrid.RectWidth : _timelineGrid.RectWidth;

            Vector2 position = _transform.anchoredPosition;
            position.x = _timelineGrid.TimeOffset / Timeline.Duration * _timelineGrid.RectWidth;

            if (size.x + position.x > _timelineGrid.RectWidth)
            {
                size.x = _timelineGrid.RectWidth - position.x;
            }

            // A thumb crowded against the right end is held at 5% of the width, pinned to the last
            // 5% of the rect.
            if (size.x < _timelineGrid.RectWidth * 0.05f && position.x > _timelineGrid.RectWidth * 0.95f)
            {
                size.x = _timelineGrid.RectWidth * 0.05f;
                position.x = _timelineGrid.RectWidth * 0.95f;
            }

            _transform.sizeDelta = size;
            _transform.anchoredPosition = position;
        }

        private void BackgroundClick(PointerEventData eventData)
        {
            float targetTime = InputToTimelineTime(eventData);
            Vector3 localEndPosition = _background.InverseTransformPoint(RightScroll.RectTransform.position);
            Vector3 pointLocal = _background.InverseTransformPoint(eventData.pointerCurrentRaycast.worldPosition);

            // A click to the right of the right handle moves the window so it ends at the clicked
            // time. Any other click makes the window start there.
            if (pointLocal.x > localEndPosition.x)
            {
                targetTime -= _timelineGrid.ScreenTimeWindow;
            }

            _timelineGrid.TimeOffset = targetTime;
            ValidateGrid();
        }

        private void LeftScrollDrag(PointerEventData eventData)
        {
            // End is read before TimeOffset changes, so the right edge stays put while the left
            // handle moves.
            float end = _timelineGrid.EndTime;
            float newStart = InputToTimelineTime(eventData);

            _timelineGrid.TimeOffset = newStart;
            _timelineGrid.ScreenTimeWindow = end - newStart;

            ValidateGrid();
        }

        private void RightScrollDrag(PointerEventData eventData)
        {
            _timelineGrid.ScreenTimeWindow = InputToTimelineTime(eventData) - _timelineGrid.TimeOffset;
            ValidateGrid();
        }
    }
}
