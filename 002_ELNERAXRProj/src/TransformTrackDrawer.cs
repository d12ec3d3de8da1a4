/*
 * Draws a transform timeline track and records its target's local position, inspector rotation and
 * scale into keyframes. The record button shows only while this track alone is selected and has a
 * target; Update watches for target changes and hides the button, stopping any recording, when the
 * target is gone. While recording, a coroutine checks every frame for transform changes and writes
 * them into the keyframe at the play head, creating the nearest clip or keyframe when needed.
 * Edits to one keyframe are grouped into one undo command. The add-keyframe button runs the same
 * routine once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRProj
{
    public class TransformTrackDrawer : ActionTrackDrawer
    {
        public RadioButton RecordButton;
        public Button AddKeyframeButton;

        [Inject] private PlayHead _playHead;
        [Inject] private AnimationsView _view;
        [Inject] private UITrackList _trackList;
        [Inject] private ITimelineSelection _selection;
        [Inject] private ISelectionManager _selectionManager;

        /// <summary>
        /// The recording coroutine polls this flag, so clearing it ends the routine on its next
        /// frame.
        /// </summary>
        private bool _recording;
        private bool _selected;

        private AxisTransform _target;
        private TransformTrack _transformTrack;

        protected override void Awake()
        {
            base.Awake();
            RecordButton.OnSelected.AddListener(StartRecording);
            RecordButton.OnDeselected.AddListener(StopRecording);
            AddKeyframeButton.onClick.AddListener(AddKeyFrame);
        }

        protected override void Update()
        {
            base.Update();
            AxisTransform t = _transformTrack.Target;
            // A target change re-checks button visibility, which can stop a recording in progress.
            if (_target != t)
            {
                _target = t;
                UpdateState();
            }
        }

        public override Type ComponentType { get; } = typeof(TransformTrack);

        public override void OnInit(TimelineNode comp)
        {
            base.OnInit(comp);
            _transformTrack = (TransformTrack)comp;
            _target = _transformTrack.Target;
            // Removed again in Dispose, so a disposed drawer stops reacting to selection changes.
            _selection.OnSelectionChanged += UpdateSelection;
            UpdateSelection(_selection.Selected, _selection.Type);
            RecordButton.SetSelected(false, false);
        }

        public override void Dispose()
        {
            base.Dispose();
            if (_selection != null)
            {
                _selection.OnSelectionChanged -= UpdateSelection;
            }

            RecordButton.gameObject.SetActive(false);
            StopRecording();
            _target = null;
            _transformTrack = null;
        }

        private void UpdateSelection(IReadOnlyList<TimelineNode> selectedItems, SelectionType selectionType)
        {
            // True only when exactly one node is selected as a track and it is this drawer's
            // target.
            _selected = selectionType == SelectionType.TRACK &&
                        selectedItems.Count == 1 &&
                        selectedItems[0] == Target;
            UpdateState();
        }

        private void UpdateState()
        {
            bool canRecord = _target != null;
            bool visible = _selected && canRecord;
            RecordButton.gameObject.SetActive(visible);

            // Hiding mid-recording clears the flag, so the coroutine ends and pushes its last
            // command.
            if (!visible && _recording)
            {
                StopRecording();
                RecordButton.SetSelected(false, false);
            }
        }

        private void StartRecording()
        {
            SelectInHierarchy();
            // The view's flag and the local flag are set together so they stay in step.
            _view.IsRecording = _recording = true;
            StartCoroutine(RecordRoutine());
        }

        private void StopRecording()
        {
            _view.IsRecording = _recording = false;
        }

        private void SelectInHierarchy()
        {
            _selectionManager.Modify(() =>
            {
                _selectionManager.SingleSelect(_target.transform);
            });
        }

        private IEnumerator RecordRoutine()
        {
            // These zero values never stand as the baseline, because the first Record call below
            // overwrites them with the target's current values.
            Vector3 localPos = Vector3.zero;
            Vector3 localRot = Vector3.zero;
            Vector3 localScale = Vector3.zero;
            KeyframeCommand command = null;

            Record();

            while (_recording)
            {
                yield return null;

                // A change beyond tolerance in any one of the three values triggers a new record.
                if (!MathUtils.AlmostEquals(localRot, _target.GetInspectorEulerAngles()) ||
                    !MathUtils.AlmostEquals(localPos, _target.LocalPosition) ||
                    !MathUtils.AlmostEquals(localScale, _target.LocalScale))
                {
                    Record();
                }
            }

            // The last keyframe's command is pushed when recording stops.
            command.End();
            UndoManager.AddCommand(command, false);

            void Record()
            {
                float time = _playHead.Time;
                TransformFrame keyfame = GetFrameToRecord(time);
                // The first record opens a command. When Compare reports a different keyframe, the
                // open command is closed and pushed before a new one starts, so moving the play
                // head while recording gives one undo step per keyframe.
                if (command == null)
                {
                    StartCommand(keyfame);
                }
                else if(!command.Compare(keyfame))
                {
                    command.End();
                    UndoManager.AddCommand(command, false);
                    StartCommand(keyfame);
                }
    
                SetTransformValues(keyfame.Data);
                
                _view.UpdateTracks();
                return;
                void StartCommand(TransformFrame key)
                {
                    command = new KeyframeCommand(key);
                    command.Start();
                }
    
            }
            void SetTransformValues(TransformData data)
            {
                // The chained assignments store each value both in the keyframe and as the
                // baseline for the next frame's comparison.
                data.Position = localPos =_target.LocalPosition;
                data.Rotation = localRot = _target.GetInspectorEulerAngles();
                data.Scale = localScale = _target.LocalScale;
            }


        }

        private TransformFrame GetFrameToRecord(float time)
        {
            var trackDrawer = _trackList.GetItem(Target.GetInstanceID());
            // Find keyframe nearest or current
            TimelineClip clipToRecord = FindNearestClip(time);
            if (clipToRecord == null)
            {
                // With no clip on the track, a default clip is added at the play-head time through
                // the undo manager.
                clipToRecord = ActionTrackUIHelpers.AddDefaultClip(_trackList, trackDrawer.Data, time, UndoManager);
            }

            TransformClipDrawer clipDrawer = (TransformClipDrawer)trackDrawer.ClipList[clipToRecord.GetInstanceID()].Drawer;
            TransformFrame keyFrame = clipDrawer.FindKeyFrame(time);
            if (keyFrame == null)
            {
                keyFrame = clipDrawer.AddKeyFrame(time);
            }

            return keyFrame;
        }

        private TimelineClip FindNearestClip(float time)
        {
            TimelineClip clipToRecord = null;
            float currentMin = float.MaxValue;
            
            // The first clip with the smallest distance from the time to either its start or its
            // end wins, since ties never replace it. For example, at time 5 a clip spanning 0–4
            // and one spanning 6–10 are both 1 away, and the first is kept. An empty track returns
            // null.
            foreach (var clip in Clips)
            {
                
                float difStart = Mathf.Abs(time - clip.Start);
                if (difStart < currentMin)
                {
                    currentMin = difStart;
                    clipToRecord = clip;
                }
                
                float difEnd = Mathf.Abs(time - clip.GetEndTime());
                if (difEnd < currentMin)
                {
                    currentMin = difEnd;
                    clipToRecord = clip;
                }
            }

            return clipToRecord;
        }

        private void AddKeyFrame()
        {
            // When not recording, the loop is skipped, so this writes one keyframe and pushes its
            // command at once.
            StartCoroutine(RecordRoutine());
        }
    }
}
