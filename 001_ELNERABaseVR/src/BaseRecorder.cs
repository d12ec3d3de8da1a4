/*
 * While recording, each UpdateFrame call appends one frame to ClipAsset. StartRecording empties
 * that clip first, so each session replaces earlier frames, and ClipAsset must be assigned before
 * StartRecording is called.
 */
using UnityEngine;

namespace ELNERA.BaseVR
{
    public abstract class BaseRecorder<T> : MonoBehaviour where T : RecorderClip
    {
        private bool _recording;
        public T ClipAsset;

        protected abstract void RecordFrame();

        public void UpdateFrame()
        {
            if (_recording)
            {
                RecordFrame();
            }
        }

        public void StartRecording()
        {
            ClipAsset.Clear();
            _recording = true;
        }

        public void StopRecording()
        {
            _recording = false;
        }
    }
}
