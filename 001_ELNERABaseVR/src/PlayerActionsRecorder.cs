/*
 * Records the base, the head, both hands' transforms and both controllers into six existing clip
 * assets, toggled by DoRecord. Awake passes DoRecord and two Menu buttons to the right
 * controller's RegisterSequence. Switching recording on loads the clips from Resources and starts
 * every recorder, which clears its clip. Each Update then lets every recorder append a frame until
 * the next toggle stops them all. The toggle has effect only for the owning player.
 */
using System.Collections;
using System.IO;
using UnityEngine;

namespace ELNERA.BaseVR
{
    public class PlayerActionsRecorder : MonoBehaviour
    {
        public ViveControllerRecorder LeftControllerRecorder;
        public ViveControllerRecorder RightControllerRecorder;

        public TransformRecorder LeftTransformRecorder;
        public TransformRecorder RightTransformRecorder;
        public TransformRecorder HeadRecorder;
        public TransformRecorder BaseRecorder;
        public bool UseCurrentTaskId;

        /// <summary>
        /// Built from Application.dataPath plus the three folder fields, giving
        /// &lt;dataPath&gt;/__LOGIC/Resources/RecorderClips/OpenBone with the defaults.
        /// </summary>
        public string TargetFolder => $"{Application.dataPath}{BaseFolder}/{BaseRecordingFolder}/{RecordingFolder}";
        public string BaseFolder = "/__LOGIC/Resources";
        public string BaseRecordingFolder = "RecorderClips";
        public string RecordingFolder = "OpenBone";

        private bool _recording;

        private VRPlayer _player;

        private void Awake()
        {
            _player = GetComponent<VRPlayer>();

            _player.RightController.RegisterSequence(DoRecord, ButtonId.Menu, ButtonId.Menu);
        }

        private void VRUpdate()
        {
            if (_recording)
            {
                BaseRecorder.UpdateFrame();
                LeftControllerRecorder.UpdateFrame();
                RightControllerRecorder.UpdateFrame();
                LeftTransformRecorder.UpdateFrame();
                RightTransformRecorder.UpdateFrame();
                HeadRecorder.UpdateFrame();
            }
        }
        
        /// <summary>
        /// Sends a strong pulse on each of five consecutive frames, yielding null between them.
        /// </summary>
        private IEnumerator Vibrate(float duration)
        {
            for (int i = 0; i < 5; i++)
            {
                _player.RightController.TriggerHaptics(HapticsProfile.Strong);
                yield return null;
            }
        }

        private void DoRecord()
        {
            if (_player.IsOwner)
            {
                // The pulse plays on both toggles, so starting and stopping a recording feel the
                // same.
                StartCoroutine(Vibrate(1f));
                _recording = !_recording;
                if (_recording)
                {
                    // Creates the folder on disk if it is absent; the clips themselves are still
                    // loaded from Resources, so they must already exist.
                    if (!Directory.Exists(TargetFolder))
                    {
                        Directory.CreateDirectory(TargetFolder);
                    }

                    // With UseCurrentTaskId set, the current task's Id names the folder, so each
                    // task records into its own folder.
                    string folder = UseCurrentTaskId ? ProcedureManager.Instance.GetCurrentTask().Id : RecordingFolder;
                    
                    // Every clip is assigned before any StartRecording call, because
                    // StartRecording clears whichever clip is assigned.
                    BaseRecorder.ClipAsset = GetClip<TransformClip>(folder, "BaseTransform");
                    RightTransformRecorder.ClipAsset = GetClip<TransformClip>(folder, "RightTransform");
                    RightControllerRecorder.ClipAsset = GetClip<ViveControllerClip>(folder, "RightController");
                    LeftTransformRecorder.ClipAsset = GetClip<TransformClip>(folder, "LeftTransform");
                    LeftControllerRecorder.ClipAsset = GetClip<ViveControllerClip>(folder, "LeftController");
                    HeadRecorder.ClipAsset = GetClip<TransformClip>(folder, "HeadTransform");

                    BaseRecorder.StartRecording();
                    LeftControllerRecorder.StartRecording();
                    RightControllerRecorder.StartRecording();
                    LeftTransformRecorder.StartRecording();
                    RightTransformRecorder.StartRecording();
                    HeadRecorder.StartRecording();
                }
                else
                {
                    BaseRecorder.StopRecording();
                    LeftControllerRecorder.StopRecording();
                    RightControllerRecorder.StopRecording();
                    LeftTransformRecorder.StopRecording();
                    RightTransformRecorder.StopRecording();
                    HeadRecorder.StopRecording();
                }
            }
        }
        
        private void Update()
        {
            VRUpdate();
        }

        private T GetClip<T>(string folder, string clipName) where T : RecorderClip
        {
            var clip = Resources.Load<T>(BaseRecordingFolder + "/" + folder + "/" + clipName);
            // Throws instead of returning null, so a missing asset stops DoRecord before any
            // recorder starts or any clip is cleared.
            if (clip == null)
            {
                throw new System.Exception($"Clip {clipName} not found! Create it first!");
            }
            return clip;
        }
    }
}
