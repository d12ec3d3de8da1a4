/*
 * Drags selected keyframes of a transform clip in time, where keys store times normalized to the
 * clip and the clip's start and duration are refitted around them after each move. Begin drag
 * snapshots every key's absolute time in the clip and collects the selected frame items of that
 * frame list. Each drag event shifts those items so the grabbed key lands on the pointer time,
 * then re-sorts and redraws. End drag either records the before and after times as one undo
 * command or restores the snapshot. Holding left Control or Shift makes all three handlers do
 * nothing.
 */
using System.Collections.Generic;
using System.Linq;
using ELNERA.XRPlatform;
using ELNERA.XRProjBase;
using UnityEngine;
using Zenject;

namespace ELNERA.XRProj
{
    public class FrameDrag : MonoBehaviour
    {
        /// <summary>
        /// List of items being dragged
        /// </summary>
        private readonly List<UIFrameItem> _dragItems = new List<UIFrameItem>();

        [Inject] private ITimelineSelection _selection;
        [Inject] private IEventSystem _eventSystem;
        [Inject] private IUndoManager _undoManager;
        [Inject] private AnimationsView _animView;
        [Inject] private IGridTimeManager _grid;

        /// <summary>
        /// Absolute key times at drag start, replaced on every begin drag and used to revert or
        /// undo.
        /// </summary>
        private Dictionary<TransformFrame, float> _beginTimes;

        public bool Control => UnityEngine.Input.GetKey(KeyCode.LeftControl);

        public bool Shift => UnityEngine.Input.GetKey(KeyCode.LeftShift);

        private bool IsSelected(TimelineNode item)
        {
            return _selection.Contains(item);
        }

        private void Awake() => SetupEvents();

        private void StartTimes(TransformFrame transformFrame)
        {
            var clip = transformFrame.GetClip();
            _beginTimes = GetTimes(clip);
        }

        /// <summary>
        /// Times are absolute. An offset is added only to keys being dragged; the clip is then
        /// fitted to the min and max, and each key becomes normalized. Should all times be equal,
        /// the duration is zero and every key is placed at the clip start.
        /// </summary>
        public void SetTimes(TransformClip clip, Dictionary<TransformFrame, float> times, float offset = 0f)
        {
            var dragged = _dragItems.Select(item => item.Data).ToList();
            // Example: keys at 2, 3 and 5 with the 5 dragged by +1 become 2, 3 and 6, so the clip
            // gets start 2 and duration 4 and the keys normalize to 0, 0.25 and 1.
            times = times.ToDictionary(pair => pair.Key,
                pair => dragged.Contains(pair.Key) ? pair.Value + offset : pair.Value);
            float startTime = times.Values.Min();
            float endTime = times.Values.Max();

            clip.Start = startTime;
            clip.Duration = endTime - startTime;

            foreach (var key in times.Keys)
            {
                key.NormalizedTime = clip.Duration > 0f ? (times[key] - clip.Start) / clip.Duration : 0f;
            }
        }

        private void UpdateFrames(UIFrameItem frameItem, float time)
        {
            var clip = frameItem.Data.GetClip();

            var keysToTime = GetTimes(clip);
            // The offset is measured from the grabbed key's current time, not its begin time, so
            // each event adds only the change since the last one and every dragged key moves by
            // the same amount.
            var offset = CalculateTimeOffset(keysToTime[frameItem.Data], time);
            SetTimes(clip, keysToTime, offset);
        }

        private void ApplyFrames(UIFrameItem frameItem)
        {
            if (frameItem == null)
            {
                return;
            }

            // Keys are re-sorted because a dragged key can pass its neighbours.
            frameItem.Data.GetClip().SortKeys();
            frameItem.Clip.UpdateStartAndDuration();
            frameItem.Clip.CheckValidity();
            frameItem.FrameList.RedrawFrames();
        }

        private void UndoFrames(TransformClip clip, Dictionary<TransformFrame, float> times, UIFrameItem frameItem)
        {
            // With the default offset of zero the current drag list has no effect, so the saved
            // times are restored exactly.
            SetTimes(clip, times);

            ApplyFrames(frameItem);
        }

        /// <summary>
        /// Handle EndDrag drag event
        /// </summary>
        private void EndTimes(UIFrameItem frameItem)
        {
            TransformClip clip = frameItem.Data.GetClip();
            // Copied to a local so the undo action keeps this drag's snapshot after a later begin
            // drag replaces _beginTimes.
            var previous = _beginTimes;
            if (frameItem.Clip.ValidateClip())
            {
                var post = GetTimes(clip);
                _undoManager.AddCommand(() => { UndoFrames(clip, post, frameItem); },
                    () => { UndoFrames(clip, previous, frameItem); });
            }
            else
            {
                // An invalid clip is put back to its begin times without any undo entry.
                UndoFrames(clip, _beginTimes, frameItem);
                frameItem.Clip.CheckValidity();
            }
        }

        private Dictionary<TransformFrame, float> GetTimes(TransformClip clip)
        {
            // Converts each normalized key time to absolute time: in a clip starting at 2 with
            // duration 4, a key at 0.25 lies at 3.
            return clip.Keys
                .ToDictionary(key => key, key => clip.Start + (key.NormalizedTime * clip.Duration));
        }

        public float CalculateTimeOffset(float previous, float current)
        {
            float difference = 0;

            // Nearly equal times give zero so tiny float differences don't move the keys.
            if (!Mathf.Approximately(previous, current))
            {
                difference = current - previous;
            }

            return difference;
        }

        /// <summary>
        /// Setup all event listeners
        /// </summary>
        private void SetupEvents()
        {
            _eventSystem.AddListener<OnFrameBeginDrag>(OnFrameBeginDrag);
            _eventSystem.AddListener<OnFrameDrag>(OnFrameDrag);
            _eventSystem.AddListener<OnFrameEndDrag>(OnFrameEndDrag);
        }

        /// <summary>
        /// Handle Begin drag event
        /// </summary>
        public void OnFrameBeginDrag(OnFrameBeginDrag onFrameBeginDrag)
        {
            if (Control || Shift)
            {
                return;
            }

            StartTimes(onFrameBeginDrag.FrameItem.Data);
            // Only selected items in the grabbed frame's list are dragged; the grabbed frame
            // itself moves only if it is selected.
            foreach (var item in onFrameBeginDrag.FrameItem.FrameList)
            {
                if (IsSelected(item.Data))
                {
                    _dragItems.Add(item);
                    item.BeginDrag();
                }
            }
        }

        /// <summary>
        /// Handle Move drag event
        /// </summary>
        public void OnFrameDrag(OnFrameDrag onFrameDrag)
        {
            if (Control || Shift)
            {
                return;
            }
            
            UpdateFrames(onFrameDrag.FrameItem, _grid.GetTimeInScreenPosition(onFrameDrag.Data.position));
            ApplyFrames(onFrameDrag.FrameItem);
        }

        /// <summary>
        /// Handle EndDrag drag event
        /// </summary>
        public void OnFrameEndDrag(OnFrameEndDrag onFrameEndDrag)
        {
            if (Control || Shift)
            {
                return;
            }

            EndTimes(onFrameEndDrag.FrameItem);
            _dragItems.Clear();
            // Refreshes the animation tracks after the clip's times may have changed.
            _animView.UpdateTracks();
        }
    }
}
