/*
 * Records microphone audio and hands it out trimmed to the time actually spent recording. Calls
 * must run Begin, then Stop, then Save or GetRecordedAudioClip. Begin and Stop stamp Time.time,
 * and both output methods copy only that many seconds of samples into a new clip, which Save
 * encodes as WAV bytes.
 */
using ELNERA.AudioUtils;
using JetBrains.Annotations;
using UnityEngine;

namespace ELNERA.XRProj
{
    public class AudioRecorderService
    {
        [CanBeNull]
        private AudioClip _recordedAudio;

        private float _beginRecordTime;
        
        private float _endRecordTime;

        private string _recordDeviceName = string.Empty;
        
        public bool IsRecording { get; private set; }
        
        /// <summary>
        /// Seconds of Time.time between Begin and Stop, so it only holds after Stop. Begin at 10.0
        /// and Stop at 14.5 give 4.5.
        /// </summary>
        public float RecordDuration => _endRecordTime - _beginRecordTime;

        public void Begin()
        {
            // Refuses to start while this service or the device is already recording.
            if (IsRecording || Microphone.IsRecording(_recordDeviceName))
            {
                Debug.LogError("AudioRecorder is busy");
                return;
            }

            IsRecording = true;
            _beginRecordTime = Time.time;
            // Records at the highest rate the device reports, or at the output rate when the device
            // reports no limit.
            Microphone.GetDeviceCaps(_recordDeviceName, out _, out int maxFreq);
            if (maxFreq == 0)
            {
                maxFreq = AudioSettings.outputSampleRate;
            }
            // Non-looping with a buffer of 1800 seconds, so the clip holds at most that much
            // audio.
            _recordedAudio = Microphone.Start(_recordDeviceName, false, 1800, maxFreq);
        }

        public void Stop()
        {
            // Both the flag and the device must show an active recording.
            if (!IsRecording || !Microphone.IsRecording(_recordDeviceName))
            {
                Debug.LogError("There is nothing being recorded now");
                return;
            }

            IsRecording = false;
            _endRecordTime = Time.time;
            Microphone.End(_recordDeviceName);
        }

        public byte[] Save()
        {
            if (IsRecording)
            {
                Debug.LogError("Stop the recording before save");
                return null;
            }
            
            if (_recordedAudio == null)
            {
                Debug.LogError("There is no previously audio record stored");
                return null;
            }

            SaveWavFormat.Save(GetClampedAudioClip(_recordedAudio, RecordDuration), out byte[] data);
            return data;
        }

        /// <summary>
        /// Returns null when nothing was recorded. Unlike Save, it does not reject a call made
        /// while recording.
        /// </summary>
        public AudioClip GetRecordedAudioClip()
        {
            return GetClampedAudioClip(_recordedAudio, RecordDuration);
        }
        
        /// <summary>
        /// Each call creates a new clip.
        /// </summary>
        [Pure]
        private static AudioClip GetClampedAudioClip(AudioClip audioClip, float maxClipDuration)
        {
            if (audioClip == null)
            {
                return null;
            }
            
            // Duration times frequency, truncated by the cast: 4.5 s at 44100 Hz gives 198450
            // samples. Copying from offset 0 drops the unused tail of the buffer.
            var samplesLength = (int)(maxClipDuration * audioClip.frequency);
            var newAudioClip = AudioClip.Create(audioClip.name, samplesLength, audioClip.channels, audioClip.frequency, false);

            var data = new float[samplesLength];
            audioClip.GetData(data, 0);
            newAudioClip.SetData(data, 0);

            return newAudioClip;
        }
    }
}
