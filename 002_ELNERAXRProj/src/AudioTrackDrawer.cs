/*
 * Shows a record toggle on an audio track row only while this track is the sole selected timeline
 * item, and turns a microphone recording into a track clip. Selecting the button starts the
 * recorder service and flags the animations view. Deselecting it, or moving the selection
 * elsewhere, stops both. It then wraps the captured audio in a new asset registered with the scene
 * manager, and either swaps the audio of the clip under the playhead or adds a new clip, as one
 * undoable group. _isRecording makes a second stop a no-op.
 */
using System;
using System.Collections.Generic;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

#pragma warning disable CS0618

namespace ELNERA.XRProj
{
    /// <summary>
    /// Used to draw record
    /// </summary>
    public class AudioTrackDrawer : ActionTrackDrawer
    {
        public override Type ComponentType => typeof(AudioTrack);
        
        public RadioButton RecordButton;
        [Inject] private UITrackList _trackList;
        [Inject] private EditorSceneManager _sceneManager;
        [Inject] private AnimationsView _animationsView;
        [Inject] private ITimelineSelection _timelineSelection;
        [Inject] private AudioRecorderService _recorderService;
        [Inject] private IAnimationPlayer _player;
        private bool _isRecording;

        protected override void Awake()
        {
            base.Awake();
            RecordButton.gameObject.SetActive(false);
            RecordButton.OnSelected.AddListener(StartRecording);
            RecordButton.OnDeselected.AddListener(StopRecording);
            // This subscription is made in Awake and removed at destroy, not in Dispose.
            _timelineSelection.OnSelectionChanged += TimelineSelection_OnSelectionChanged;
        }

        private void OnDestroy()
        {
            _timelineSelection.OnSelectionChanged -= TimelineSelection_OnSelectionChanged;
        }

        private void TimelineSelection_OnSelectionChanged(
            List<TimelineNode> selectedItems,
            SelectionType selectionType)
        {
            // The button appears only for a TRACK selection of exactly one item that is this
            // drawer's target. Selecting this track together with another one still hides it.
            if (selectionType == SelectionType.TRACK && selectedItems.Count == 1 && selectedItems[0] == Target)
            {
                RecordButton.gameObject.SetActive(true);
            }
            else
            {
                // Changing the selection away from this track ends any recording in progress and
                // saves it; the button is set off without events, so the next press records.
                if (_isRecording)
                    StopRecording();
                RecordButton.SetSelected(false, false);
                RecordButton.gameObject.SetActive(false);
            }
        }

        public void StartRecording()
        {
            _isRecording = true;
            _recorderService.Begin();
            _animationsView.IsRecording = true;
        }
        
        public void StopRecording()
        {
            // Guards against the double call that can happen when the selection change stops
            // recording and the button is also deselected.
            if (!_isRecording)
                return;
            _isRecording = false;
            _animationsView.IsRecording = false;
            _recorderService.Stop();
            
            var asset = CreateAsset();

            byte[] data = _recorderService.Save();
            // Without a microphone nothing was recorded, and the service has said so.
            if (data == null) return;

            var audioObj = (AudioMediaObject) _sceneManager.AddAsset(data, asset);

            // Find which TrackClip this node belongs to via the UI
            var ui = _trackList.GetItem(Target.GetInstanceID());
            float currentTime = _player.Time;
            AudioTrackClip foundClip = null;

            // The loop has no break and both bounds are inclusive, so the last matching clip wins.
            // For example, at time 2 with clips spanning [0,2] and [2,4], the second one is
            // chosen.
            foreach (var item in ui.ClipList)
            {
                var clip = item.Data;
                if (currentTime >= clip.Start && currentTime <= clip.GetEndTime())
                {
                    foundClip = (AudioTrackClip)item.Data.DataItem;
                }
            }

            using (UndoManager.BeginGroupScope())
            {
                if (foundClip != null)
                {
                    // The old audio is captured outside the lambdas, so undo restores that exact
                    // media. ConfigureClip also resets the duration to match it, or to 1 if it was
                    // null.
                    var previous = foundClip.Audio;
                    UndoManager.AddCommand(
                        () => ConfigureClip(foundClip, audioObj),
                        () => ConfigureClip(foundClip, previous),
                        true);
                }
                else
                {
                    // No clip covers the playhead, so a new clip holding the recording is added
                    // inside the same undo group.
                    ActionTrackUIHelpers.AddClip(_trackList, ui.Data, CreateTrackClip(audioObj), UndoManager);
                }
            }
        }
        private AudioAsset CreateAsset()
        {
            return MediaAsset.Create<AudioAsset>(_recorderService.GetRecordedAudioClip(), GuidUtils.NewGuid(), "recorded.wav");
        }

        private AudioTrackClip CreateTrackClip(AudioMediaObject audioObject)
        {
            float duration = Track.Duration;
            // The track's Duration is read before the new clip is created and passed as the first
            // argument.
            var audioTrackClip = (AudioTrackClip) Track.CreateClip(duration, 1);
            ConfigureClip(audioTrackClip, audioObject);
            return audioTrackClip;
        }

        private void ConfigureClip(AudioTrackClip clip, AudioMediaObject audioObject)
        {
            clip.Audio = audioObject;
            // The clip length follows the audio length in seconds, so a 3.5 s recording gives 3.5.
            // A missing audio object falls back to 1.
            clip.Duration = audioObject == null ? 1 : audioObject.Media.length;
        }
    }
}
