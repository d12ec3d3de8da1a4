/*
 * Moves and resizes timeline clips and tracks in response to pointer drags raised by the track
 * list, and records each finished change as an undo command. A drag begins by wrapping each
 * selected node whose ancestors are not also selected in a ClipDragItem, which remembers the
 * node's original start and end. Each drag event then shifts all items by one snapped offset. The
 * end event either commits every item to undo in one group or restores them all. Resizing uses the
 * same item list through BeginScaleClip, ScaleClip and EndScaleClip, which must be called in that
 * order and act on the first item only.
 */
using System.Collections.Generic;
using System.Linq;
using ELNERA.XRProjBase;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace ELNERA.XRProj
{
    public class ClipDragAndDropManager : MonoBehaviour
    {
        /// <summary>
        /// List of items being dragged
        /// </summary>
        private readonly List<ClipDragItem> _dragItems = new List<ClipDragItem>();

        [Inject] private IGridTimeManager _grid;
        [Inject] private UITrackList _trackList;
        [Inject] private IUndoManager _undoManager;
        [Inject] private ITimelineSelection _selection;

        /// <summary>
        /// Last mouse screen time
        /// </summary>
        private float _lastPointerTime;

        /// <summary>
        /// Distance from the pointer time to the start and end of the dragged clips
        /// </summary>
        private float _deltaToStartClip, _deltaToEndClip;

        /// <summary>
        /// Duration of all items being dragged
        /// </summary>
        private float _clipDuration;

        /// <summary>
        /// Start time of all clips being dragged
        /// </summary>
        private float _startTime;

        /// <summary>
        /// End time of all clips being dragged
        /// </summary>
        private float _endTime;

        /// <summary>
        /// Whether any clip is being dragged
        /// </summary>
        public bool IsDragging => _dragItems.Count > 0;

        /// <summary>
        /// Routes the track list's clip drag and time-change events into this manager's handlers.
        /// </summary>
        private void Awake()
        {
            _trackList.BeginClipDrag += OnBeginClipDrag;
            _trackList.ClipDrag += OnDrag;
            _trackList.EndClipDrag += OnEndDrag;
            _trackList.ClipChangeTime += OnClipChangeTime;
        }

        /// <summary>
        /// Walks up the parent chain of track and returns true as soon as any ancestor is in the
        /// selection, so a node inside a selected group moves only through its group and not twice.
        /// </summary>
        bool SelectionContainsParent(TimelineTrack track)
        {
            var parent = track.GetParent();
            if (_selection.Contains(parent)) return true;
            return parent != null && SelectionContainsParent(parent);
        }

        /// <summary>
        /// Handle Begin drag event
        /// </summary>
        /// <param name="eventData"></param>
        public void OnBeginClipDrag(PointerEventData eventData)
        {
            // Nothing is dragged when the selection is empty or left Alt is held; _dragItems stays
            // empty, so the following OnDrag and OnEndDrag calls return early.
            if (_selection.Count == 0 || Input.GetKey(KeyCode.LeftAlt))
            {
                return;
            }

            _lastPointerTime = _grid.GetTimeInScreenPosition(eventData.position);

            // Seeded so the first node's start and end always replace them; the loop then leaves
            // the overall span of the moved nodes.
            _startTime = float.MaxValue;
            _endTime = 0;

            foreach (var node in _selection)
            {
                var nodeClip = (TimelineClipNode) node;
                // A clip is checked through its owning track, while a node that isn't a clip is
                // itself treated as a track.
                var track = nodeClip is TimelineClip clip ? clip.GetTrack() : (TimelineTrack) nodeClip;
                if (SelectionContainsParent(track)) continue;

                if (nodeClip.Start < _startTime)
                    _startTime = nodeClip.Start;
                if (nodeClip.GetEndTime() > _endTime)
                    _endTime = nodeClip.GetEndTime();

                var item = FindClipItem(nodeClip);

                var clipDragItem = new ClipDragItem(nodeClip, item);
                _dragItems.Add(clipDragItem);
                clipDragItem.BeginMove();
            }

            // The pointer's offsets into the span stay fixed for the whole drag; with a span of 4
            // to 7 and the pointer at 5, the start is 1 behind and the end 2 ahead.
            _clipDuration = _endTime - _startTime;
            _deltaToStartClip = _lastPointerTime - _startTime;
            _deltaToEndClip = _endTime - _lastPointerTime;
        }

        private UIClipItem FindClipItem(TimelineClipNode clip)
        {
            // Searches every track's clip list for the UI item showing this node and returns null
            // when none does, which ClipDragItem tolerates.
            return _trackList.SelectMany(t => t.ClipList).FirstOrDefault(c => c.Data.DataItem == clip);
        }

        /// <summary>
        /// Starts a resize of a single clip; ScaleClip and EndScaleClip then read _dragItems[0], so
        /// this call must come first.
        /// </summary>
        public void BeginScaleClip(UIClipItem item)
        {
            var clipDragItem = new ClipDragItem((TimelineClipNode) item.Data.DataItem, item);
            _dragItems.Add(clipDragItem);
            clipDragItem.BeginMove();
        }

        /// <summary>
        /// Scale from beginning or end of clip
        /// </summary>
        /// <param name="eventData">data from event</param>
        /// <param name="isEnd">scale by start or end</param>
        public void ScaleClip(PointerEventData eventData, bool isEnd)
        {
            var dragTime = _grid.GetTimeInScreenPosition(eventData.position);

            var clipDragItem = _dragItems[0];
            var dataClip = clipDragItem.Data;

            // Dragging the end keeps the start and sets the end to the pointer time, and dragging
            // the start does the reverse; the time isn't snapped, and crossing the other edge
            // gives a duration of zero or less, which ValidateClip rejects in EndScaleClip.
            if (isEnd)
                clipDragItem.Move(dataClip.Start, dragTime);
            else
                clipDragItem.Move(dragTime, dataClip.GetEndTime());
        }

        public void EndScaleClip(UIClipItem item)
        {
            var dragItem = _dragItems[0];

            // A valid result is recorded for undo; otherwise the clip returns to the times saved
            // in BeginMove.
            if (dragItem.ValidateClip())
                dragItem.SubmitLastMoveToUndo(_undoManager, FindClipItem);
            else
                dragItem.CancelMove();

            _dragItems.Clear();
        }

        /// <summary>
        /// Handle Move drag event
        /// </summary>
        /// <param name="eventData"></param>
        public void OnDrag(PointerEventData eventData)
        {
            if (!IsDragging)
            {
                return;
            }

            float startOffset = 0;

            var time = _grid.GetTimeInScreenPosition(eventData.position);

            // Clamps the pointer so the span's start can't go below zero: with a start offset of
            // 1, a pointer at 0.4 is treated as 1.
            if (time - _deltaToStartClip < 0)
                time = _deltaToStartClip;

            var delta = time - _lastPointerTime;
            var gridSpace = 0f;
            // With gridSpace at zero any movement counts: moving left snaps the span's start,
            // moving right snaps its end, and startOffset becomes the current edge minus the
            // snapped edge. With span 4 to 7, last pointer 5 and end offset 2, a pointer at 6.3
            // gives 8.3; if AdjustTime returns 8, startOffset is 7 - 8 = -1 and every item moves
            // later by 1 to span 5 to 8. No movement leaves startOffset at 0.
            if (delta < -gridSpace)
            {
                startOffset = _startTime;
                var snap = _grid.AdjustTime(time - _deltaToStartClip, false, true);
                startOffset -= snap;

            }
            else if (delta > gridSpace)
            {
                startOffset = _endTime;
                var snap = _grid.AdjustTime(time + _deltaToEndClip, false, true);
                startOffset -= snap;
            }

            _lastPointerTime = time;

            // The span is rebuilt from the moved items so the next event snaps from the new edges.
            _startTime = float.MaxValue;
            _endTime = 0;
            foreach (var clipDragItem in _dragItems)
            {
                clipDragItem.Move(startOffset);
                if (clipDragItem.Data.Start < _startTime)
                    _startTime = clipDragItem.Data.Start;
                if (clipDragItem.Data.GetEndTime() > _endTime)
                    _endTime = clipDragItem.Data.GetEndTime();
            }
        }

        /// <summary>
        /// Handle EndDrag drag event
        /// </summary>
        /// <param name="eventData"></param>
        public void OnEndDrag(PointerEventData eventData)
        {
            if (!IsDragging)
            {
                return;
            }

            // One invalid item cancels the whole drag, so the moved nodes are never left partly
            // moved.
            if (_dragItems.All(item => item.ValidateClip()))
            {
                // All items go into one undo group so a single undo reverts the whole drag; each
                // moved clip's track re-sorts its clips because the move may change their order.
                using (_undoManager.BeginGroupScope())
                {
                    _dragItems.ForEach(item =>
                    {
                        item.SubmitLastMoveToUndo(_undoManager, FindClipItem);

                        if (item.Data is TimelineClip clip)
                        {
                            var track = clip.GetTrack();
                            track.SortClips();
                        }
                    });
                }
            }
            else
            {
                _dragItems.ForEach((item) => item.CancelMove());
            }

            _dragItems.Clear();
        }

        private void OnClipChangeTime(IClipDrawable drawable, float start, float end)
        {
            var item = drawable.DataItem;
            // Moving a group redraws its direct child tracks; the chain of ancestors is then
            // redrawn upward.
            if (item is TrackGroup group)
            {
                RedrawGroupChildren(group);
            }

            // A group or track node is cast straight to TimelineTrack.
            var track = item is TimelineClip clip ? clip.GetTrack() : (TimelineTrack) item;
            RedrawParent(track);
        }

        private void RedrawParent(TimelineTrack track)
        {
            var parent = track.GetParent();
            // Recursion stops at the root or at the first ancestor that has no item in the track
            // list.
            if (parent != null && _trackList.TryGetItem(parent.GetInstanceID(), out var item))
            {
                item.Redraw();

                var grand = parent.GetParent();
                if (grand != null)
                {
                    RedrawParent(grand);
                }
            }
        }

        private void RedrawGroupChildren(TrackGroup group)
        {
            foreach (var item in _trackList)
            {
                // Only direct children of the group match, not deeper descendants.
                if (((TimelineTrack) item.Item).GetParent() == group)
                    item.Redraw();
            }
        }
    }

    /// <summary>
    /// Wraps one node being dragged or resized together with its UI item, which may be null, and
    /// keeps the node's times from BeginMove so the move can be cancelled or undone.
    /// </summary>
    public class ClipDragItem
    {
        public TimelineClipNode Data { get; }
        private float _startOnBeginDrag, _endOnBeginDrag;

        private UIClipItem _item;

        private readonly ActionTrack _track;

        public ClipDragItem(TimelineClipNode data, UIClipItem clipItem)
        {
            Data = data;
            // _track is set only for TimelineClip data, which is also the only case in which
            // ValidateClip reads it.
            if (data is TimelineClip clip)
                _track = clip.GetTrack();
            _item = clipItem;
        }

        public void BeginMove()
        {
            _startOnBeginDrag = Data.Start;
            _endOnBeginDrag = Data.GetEndTime();

            if (_item != null)
                _item.SetAsLast();
        }

        /// <summary>
        /// A positive delta shifts the node earlier by that amount and keeps its duration.
        /// </summary>
        public void Move(float delta)
        {
            Move(Data.Start - delta, Data.GetEndTime() - delta);
        }

        public void Move(float start, float end)
        {
            // Duration is written first, and Start is then derived as end minus the stored
            // duration.
            var newDuration = end - start;
            Data.Duration = newDuration;
            Data.Start = end - Data.Duration;

            if (_item != null)
            {
                _item.CheckValidity();
                _item.ReportMove();
                _item.Redraw();
            }
        }

        public void CancelMove()
        {
            Move(_startOnBeginDrag, _endOnBeginDrag);

            if (_item != null)
                _item.ResetColor();
        }

        public bool ValidateClip()
        {
            // Nodes that aren't clips always pass; a clip must be accepted by its track and have a
            // positive duration.
            return !(Data is TimelineClip clip) ||
                   _track.ValidateClip(clip) && clip.Duration > 0;
        }

        public void SubmitLastMoveToUndo(IUndoManager undo, System.Func<TimelineClipNode, UIClipItem> findClipItem)
        {
            // The new and original times are copied into locals so the redo and undo actions keep
            // them after a later drag calls BeginMove again.
            var start = Data.Start;
            var end = Data.GetEndTime();

            var resetStart = _startOnBeginDrag;
            var resetEnd = _endOnBeginDrag;

            void Submit(float startTime, float endTime)
            {
                // The UI item is looked up again each time the command runs, so redraws go to
                // whichever item currently shows Data.
                _item = findClipItem(Data);
                Move(startTime, endTime);
            }

            undo.AddCommand(() => Submit(start, end), () => Submit(resetStart, resetEnd));
        }
    }
}
