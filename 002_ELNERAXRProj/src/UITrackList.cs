/*
 * Virtualized list of track rows that mirrors the visible slice of the hierarchy tree view. Rows
 * exist only for tree items in the scrolled window, keyed by track id, and rows that scroll out
 * are dropped. Scrolling redraws only when the first visible index changes. Clip list events of
 * each row are forwarded through this list's events, and selection changes refresh highlighting.
 */
using System;
using Battlehub.UIControls;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;
using System.Collections.Generic;

namespace ELNERA.XRProj
{
    public class UITrackList : DiListView<int, ITrackDrawable, UITrackItem>
    {
        public VirtualizingScrollRect HierarchyScroll;

        public event Action<PointerEventData, TimelineNode> ClipPointerUp;
        public event Action<PointerEventData, TimelineNode> ClipPointerDown;
        public event Action<PointerEventData, TimelineNode> ClipClick;

        public event Action<PointerEventData> BeginClipDrag;

        public event Action<PointerEventData> ClipDrag;

        public event Action<PointerEventData> EndClipDrag;

        public event UIClipItem.OnChangeTimeCallback ClipChangeTime;

        private readonly List<int> _toRemove = new List<int>();
        
        [Inject]
        private ITimelineSelection _selection;
        
        [Inject]
        private VirtualizingTreeView _treeView;

        protected override void Awake()
        {
            base.Awake();
            _selection.OnSelectionChanged += SelectionChanged;
            HierarchyScroll.onValueChanged.AddListener(OnScroll);
        }

        /// <summary>
        /// Starts at -1 so the first scroll event always triggers a redraw.
        /// </summary>
        private int _lastHierarchyIndex = -1;
        private void OnScroll(Vector2 scroll)
        {
            int index = HierarchyScroll.RoundedIndex;
            if (index != _lastHierarchyIndex)
            {
                _lastHierarchyIndex = index;
                Redraw();
            }
        }

        protected override void ItemSetup(UITrackItem item, int id, ITrackDrawable data)
        {
            // Listeners added here are cleared in RemoveItem, so each setup must be matched by a
            // removal or events would fire more than once.
            item.ClipList.PointerClick.AddListener((pointer, clip) => ClipClick?.Invoke(pointer, clip));
            item.ClipList.PointerUp.AddListener((pointer, clip) => ClipPointerUp?.Invoke(pointer, clip));
            item.ClipList.PointerDown.AddListener((pointer, clip) => ClipPointerDown?.Invoke(pointer, clip));
            item.ClipList.BeginDrag.AddListener((obj) => BeginClipDrag?.Invoke(obj));
            item.ClipList.Drag.AddListener((obj) => ClipDrag?.Invoke(obj));
            item.ClipList.EndDrag.AddListener((obj) => EndClipDrag?.Invoke(obj));
            item.ClipList.ChangeTime.AddListener((clip, start, end) => ClipChangeTime?.Invoke(clip, start, end));
            base.ItemSetup(item, id, data);
        }

        public override void RemoveItem(int id)
        {
            var item = GetItem(id);
            item.ClipList.PointerUp.RemoveAllListeners();
            item.ClipList.PointerDown.RemoveAllListeners();
            item.ClipList.PointerClick.RemoveAllListeners();
            item.ClipList.BeginDrag.RemoveAllListeners();
            item.ClipList.Drag.RemoveAllListeners();
            item.ClipList.EndDrag.RemoveAllListeners();
            item.ClipList.ChangeTime.RemoveAllListeners();
            base.RemoveItem(id);
        }

        public void Redraw()
        {
            // Stale rows go first so UpdateTracks does not redraw rows about to leave. Rows added
            // afterwards redraw themselves in AddNewTracks.
            RemoveOldTracks();
            UpdateTracks();
            AddNewTracks();
        }

        public void UpdateTracks()
        {
            foreach (UITrackItem track in this)
            {
                track.Redraw();
            }
        }

        private void RemoveOldTracks()
        {
            int startIndex = HierarchyScroll.RoundedIndex;
            int visibleCount = HierarchyScroll.VisibleItemsCount;
            int endIndex = startIndex + visibleCount;
            
            // Ids are collected and removed after the loop, since RemoveItem changes the
            // collection being iterated.
            foreach (UITrackItem track in this)
            {
                ITrackDrawable trackData = track.Data;
                int index = _treeView.IndexOf(trackData);
                
                // With RoundedIndex 10 and 8 visible items, rows whose tree index is below 10 or
                // above 18 are dropped.
                if (index < startIndex || index > endIndex)
                {
                    _toRemove.Add(trackData.GetId());
                }
            }
            
            foreach (int key in _toRemove)
            {
                RemoveItem(key);
            }
            
            _toRemove.Clear();
        }
        
        private void AddNewTracks()
        {
            int visibleCount = HierarchyScroll.VisibleItemsCount;
            for (int index = 0; index < visibleCount; index++)
            {
                // The row slot is relative to the top of the view and the tree index is absolute,
                // so slot 0 maps to tree item RoundedIndex.
                int actualTrackIndex = HierarchyScroll.RoundedIndex + index;
                var trackData = (ITrackDrawable) _treeView.GetItemAt(actualTrackIndex);

                if (!TryGetItem(trackData.GetId(), out var trackItem))
                {
                    trackItem = AddItem(trackData.GetId(), trackData);
                    trackItem.Redraw();
                }

                // Each visible row, new or kept, gets its slot so rows follow the scroll position.
                trackItem.SetIndex(index);
            }
        }
        
        private void SelectionChanged(List<TimelineNode> newSelection, SelectionType selectionType)
        {
            // Clip highlighting is refreshed on every row first. Then each row's colour is set
            // from whether its node is in the new selection.
            foreach (UITrackItem track in Items.Values)
            {
                track.ClipList.UpdateSelection();
            }

            foreach (UITrackItem trackItem in this)
            {
                trackItem.SetSelected(newSelection.Contains(trackItem.Item));
            }
        }
    }
}
