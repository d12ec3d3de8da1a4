using System.Collections.Generic;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRProj
{
    /// <summary>
    /// A clip drawn in its track row: placed and sized by the grid from the clip's start and
    /// duration, coloured by the clip (selected or invalid clips in their own colours). Pointer
    /// input is passed on to the clip list's events; a drawer for the clip's type, if the clip
    /// pool has one, draws inside it.
    /// </summary>
    public class UIClipItem : ListViewItem<int, IClipDrawable>, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler,
        IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public delegate void OnChangeTimeCallback(IClipDrawable clip, float start, float end);

        public Image Graphic;
        public Color SelectedColor = new Color(1f, 0.6f, 0.2f);
        public Color InvalidColor = Color.red;

        [Inject] private ITimelineGrid _grid;
        [Inject] private ITimelineSelection _selection;
        [Inject(Id = typeof(UIClipItem))] private ComponentDrawerPool _drawerPool;

        public UIClipList ClipList { get; set; }

        public TimelineNode Item => Data.DataItem;

        public ComponentDrawer Drawer { get; private set; }

        protected override void ItemSetup(IClipDrawable data)
        {
            if (_drawerPool != null && _drawerPool.TryGetInspectorFor(data.DataItem, out var drawer, transform, false, false))
            {
                Drawer = drawer;
                SetClipItem(drawer, this);
                drawer.gameObject.SetActive(true);
                drawer.Init(data.DataItem);
            }

            ResetColor();
        }

        /// <summary>
        /// ClipDrawer is generic; its item is set through the property of whichever closed type the
        /// drawer is.
        /// </summary>
        private static void SetClipItem(ComponentDrawer drawer, UIClipItem item)
        {
            var property = drawer.GetType().GetProperty(nameof(ClipDrawer<TimelineClip>.UIClipItem));
            property?.SetValue(drawer, item);
        }

        public override void Dispose()
        {
            base.Dispose();
            if (Drawer != null)
            {
                _drawerPool.Dispose(Drawer);
                Drawer = null;
            }
        }

        public void Redraw()
        {
            UpdateStartAndDuration();
            ResetColor();
        }

        /// <summary>
        /// Places the item from the clip's start to its end on the grid.
        /// </summary>
        public void UpdateStartAndDuration()
        {
            var start = _grid.GetXPositionAtTime(Data.Start);
            var end = _grid.GetXPositionAtTime(Data.GetEndTime());
            var rect = transform;
            rect.anchoredPosition = new Vector2(start, rect.anchoredPosition.y);
            rect.sizeDelta = new Vector2(end - start, rect.sizeDelta.y);
        }

        /// <summary>
        /// True where the track accepts the clip where it is now.
        /// </summary>
        public bool ValidateClip()
        {
            return ClipList == null || ClipList.TrackItem == null || ClipList.TrackItem.ValidateClip(Data);
        }

        /// <summary>
        /// Shows an invalid place in the invalid colour.
        /// </summary>
        public void CheckValidity()
        {
            if (ValidateClip())
            {
                ResetColor();
            }
            else if (Graphic != null)
            {
                Graphic.color = InvalidColor;
            }
        }

        public void ResetColor()
        {
            if (Graphic != null)
            {
                Graphic.color = IsSelected() ? SelectedColor : Data.BaseColor;
            }
        }

        public void UpdateSelection() => ResetColor();

        private bool IsSelected() => _selection != null && _selection.Contains(Item);

        /// <summary>
        /// Tells the list's listeners that the clip now spans a new time.
        /// </summary>
        public void ReportMove()
        {
            ClipList?.ChangeTime.Invoke(Data, Data.Start, Data.GetEndTime());
        }

        public void OnPointerClick(PointerEventData eventData) => ClipList?.PointerClick.Invoke(eventData, Item);

        public void OnPointerDown(PointerEventData eventData) => ClipList?.PointerDown.Invoke(eventData, Item);

        public void OnPointerUp(PointerEventData eventData) => ClipList?.PointerUp.Invoke(eventData, Item);

        public void OnBeginDrag(PointerEventData eventData) => ClipList?.BeginDrag.Invoke(eventData);

        public void OnDrag(PointerEventData eventData) => ClipList?.Drag.Invoke(eventData);

        public void OnEndDrag(PointerEventData eventData) => ClipList?.EndDrag.Invoke(eventData);
    }
}
