/*
 * Draws and edits the keyframe markers of one transform clip on the timeline. Markers are shown
 * through the attached UIFrameList only while the first selected item is this clip, its track or
 * one of its frames, and this is re-checked on every selection change. The clip image takes
 * raycasts only while markers are shown. Adding a key at a grid time recomputes the clip's start
 * and duration so every key keeps its absolute time. Adding and removing keys are recorded with
 * the undo manager. Delete removes the first selected frame under the guards in Update.
 */
using System.Collections.Generic;
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using ELNERA.XRPlatform;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

#pragma warning disable CS0618

namespace ELNERA.XRProj
{
    [RequireComponent(typeof(UIFrameList))]
    public class TransformClipDrawer : ClipDrawer<TransformClip>, IPointerClickHandler, IPointerDownHandler
    {
        [Inject]
        public void Constructor(IGridTimeManager grid, ITimelineSelection selection, AnimationUIManager animUIManager, IUndoManager undoManager, ContextMenuPanel contextMenuPanel)
        {
            _grid = grid;
            _selection = selection;
            _animUiManager = animUIManager;
            _undoManager = undoManager;
            _contextMenu = contextMenuPanel;
        }

        private IGridTimeManager _grid;
        private IUndoManager _undoManager;
        private ITimelineSelection _selection;
        
        private ContextMenuPanel _contextMenu;
        private AnimationUIManager _animUiManager;
        private Image _image;
        private UIFrameList _frameList;
        /// <summary>
        /// Drawing state is read from the frame list itself, so a clip with no keys counts as not
        /// drawing.
        /// </summary>
        public bool IsDrawing => _frameList.Count > 0;
        private TransformClip _transformClip => Target;

        protected override void Awake()
        {
            base.Awake();
            _image = GetComponent<Image>();
            _frameList = GetComponent<UIFrameList>();
        }

        public override void OnInit(TransformClip comp)
        {
            base.OnInit(comp);
            _frameList.Clip = UIClipItem;
            // Balanced by the unsubscription in Dispose; OnInit must not run twice without Dispose
            // in between.
            _selection.OnSelectionChanged += SelectionChanged;
            UpdateDrawing();
        }

        public override void Dispose()
        {
            _selection.OnSelectionChanged -= SelectionChanged;
            Clear();
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Delete))
            {
                if (_selection.Type != SelectionType.FRAME)
                    return;
                if (!IsDrawing)
                    return;
                // Keeps at least two keys. With three keys one delete is allowed, and with two it
                // is ignored.
                if (_transformClip.KeyCount <= 2)
                    return;
                // Only the first selected frame is removed, even when several frames are selected.
                var selected = (TransformFrame)_selection[0];
                RemoveKeyFrame(selected);
            }
        }

        public void Redraw()
        {
            _frameList.Clear();
            foreach (var key in _transformClip.Keys)
            {
                _frameList.AddItem(key.GetInstanceID(), key);
            }
        }

        public TransformFrame AddKeyFrame(float gridTime)
        {
            // Absolute times of the existing keys are captured before anything changes, because
            // ResizeClip later changes Start and Duration and must re-derive each key's normalized
            // time from these values.
            Dictionary<int, float> frameTimes = _transformClip.Keys.ToDictionary(key => key.GetInstanceID(), GetFrameTime);
            // Converts the grid time into the clip's normalized range. With Start 2 and Duration
            // 4, a grid time of 3 gives 0.25, and a time past the clip's end gives a value above
            // 1.
            float tryTimePoint = (gridTime - _transformClip.Start) / _transformClip.Duration;
            TransformFrame added =_transformClip.AddKeyAt(tryTimePoint);
            
            frameTimes.Add(added.GetInstanceID(), gridTime);
            ResizeClip();
            OnAddFrame(added);

            // The add has already been applied above. AddFrame and RemoveFrame replay and revert
            // it for redo and undo, and they share the same frameTimes dictionary.
            _undoManager.AddCommand(AddFrame, RemoveFrame);
            
            return added;

            void AddFrame()
            {
                _transformClip.AddKey(added);
                frameTimes.Add(added.GetInstanceID(), gridTime);
                ResizeClip();
                OnAddFrame(added);
            }

            void RemoveFrame()
            {
                _transformClip.Remove(added);
                frameTimes.Remove(added.GetInstanceID());
                ResizeClip();
                OnRemoveFrame(added);
            }
            
            // The clip is stretched to span from the earliest to the latest key, and every key is
            // renormalized. For keys at 2 and 6 plus a new one at 8, Start becomes 2 and Duration
            // 6, and the key at 6 moves to about 0.667.
            void ResizeClip()
            {
                float newStart = frameTimes.Values.Min();
                float newDuration = frameTimes.Values.Max() - newStart;
                _transformClip.Start = newStart;
                _transformClip.Duration = newDuration;
                foreach (var pairInfo in frameTimes)
                {
                    float normalized = (pairInfo.Value - newStart) / newDuration;
                    // Keys are matched by instance id; the discard only swallows the assignment's
                    // value.
                    _ = _transformClip.Keys.First(f => f.GetInstanceID() == pairInfo.Key).NormalizedTime = normalized;
                }
            }
        }

        private float GetFrameTime(TransformFrame frame)
        {
            return GetTime(frame.NormalizedTime);
        }

        private float GetTime(float normalizedTime)
        {
            // The inverse of the normalization in AddKeyFrame: Start 2, Duration 4 and normalized
            // time 0.5 give 4.
            return _transformClip.Start + normalizedTime * _transformClip.Duration;
        }

        public void RemoveKeyFrame(TransformFrame key)
        {
            // The normalized time is saved so undo puts the key back at its old position.
            var time = key.NormalizedTime;
            using (_undoManager.BeginGroupScope())
            {
                _undoManager.AddCommand(() =>
                {
                    OnRemoveFrame(key);
                    _transformClip.Remove(key);
                    Redraw();
                }, () =>
                {
                    key.NormalizedTime = time;
                    OnAddFrame(key);
                    _transformClip.AddKey(key);
                    Redraw();
                }, true);
                // Inside the same group, the selection moves to the clip so the deleted frame does
                // not stay selected, and one undo step reverts both changes.
                _selection.Modify(SelectionType.CLIP, () =>
                {
                    _selection.Clear();
                    _selection.Add(_transformClip);
                });
            }
        }
        
        [CanBeNull]
        public TransformFrame FindKeyFrame(float time)
        {
            // This is a pixel hit test that returns the first marker whose start lies within half
            // its width of the given time. With a width of 10 and a marker at x 100, x 104 hits
            // and x 106 misses.
            foreach (var frameItem in _frameList)
            {
                RectTransform rt = frameItem.transform;
                float mouseXPosition = _grid.GetXPositionAtTime(time);
                float width = rt.sizeDelta.x;
                float frameStartPosition = _grid.GetXPositionAtTime(frameItem.Data.GetStart());

                if (Mathf.Abs(mouseXPosition - frameStartPosition) < width / 2) 
                    return frameItem.Data;
            }
            return null;
        }

        private void SelectionChanged(List<TimelineNode> selection, SelectionType selectionType)
        {
            UpdateDrawing();
        }

        private bool ShouldDraw()
        {
            if (_selection.Count <= 0)
                return false;
            // Only the first selected item decides whether markers are shown.
            switch (_selection[0])
            {
                // Select track
                case TimelineTrack track:
                    if (track == _transformClip.GetTrack())
                        return true;
                    return false;
                // Select Clip
                case TimelineClip clip:
                    if (clip == _transformClip)
                        return true;
                    return false;
                // Select Frame
                case TransformFrame frame:
                    if (frame.GetClip() == _transformClip)
                        return true;
                    return false;
                default:
                    return false;
            }
        }
        
        private void UpdateDrawing()
        {
            SetDraw(ShouldDraw());
        }

        private void SetDraw(bool draw)
        {
            // Markers are built or cleared only when the state changes, so repeated selection
            // events do not rebuild the list.
            if (draw && !IsDrawing)
                Draw();
            else if (!draw && IsDrawing)
                Clear();
            _image.raycastTarget = draw;
        }

        private void Draw()
        {
            // Each OnAddFrame call rebuilds the whole list, so the list is rebuilt once per key;
            // the end result matches a single Redraw.
            foreach (var frame in _transformClip.Keys)
            {
                OnAddFrame(frame);
            }
        }

        private void Clear()
        {
            _frameList.Clear();
        }

        /// <summary>
        /// The key argument is ignored, and the full marker list is rebuilt.
        /// </summary>
        private void OnAddFrame(TransformFrame key)
        {
            Redraw();
        }

        private void OnRemoveFrame(TransformFrame key)
        {
            Redraw();
        }

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
        }
        
        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            // We only care about the LMB
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                // Left-button presses are passed to HierarchyForward with this transform and the
                // pointer-down handler; other buttons stop here.
                eventData.HierarchyForward(transform, ExecuteEvents.pointerDownHandler);
            }
        }
    }
}
