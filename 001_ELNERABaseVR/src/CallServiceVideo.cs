using System;
using System.Collections.Generic;
using agora_gaming_rtc;

namespace ELNERA.BaseVR
{
    /// <summary>
    /// The video side of the call: the local camera on or off (not while blocked by the meeting's
    /// host), the camera or an external source, and the stream quality, applied to the call
    /// engine when there is one.
    /// </summary>
    public class CallServiceVideo : ICallServiceVideo
    {
        private VideoMode _mode = VideoMode.Camera;

        public IReadOnlyList<string> DeviceNames { get; } = new List<string>();
        public bool IsLocalVideoEnabled { get; private set; }
        public bool IsVideoBlocked { get; private set; }
        public VideoQuality Quality { get; private set; } = VideoQuality.Low;
        public int DeviceIndex { get; private set; }

        public event Action<bool> OnVideoBlocked;
        public event Action<bool> OnToggleVideo;
        public event Action<VideoMode> OnChangeMode;

        public VideoMode Mode
        {
            get => _mode;
            set
            {
                if (_mode == value) return;
                _mode = value;
                OnChangeMode?.Invoke(value);
            }
        }

        /// <summary>Frames go out only in External mode; the engine's status code is returned.</summary>
        public int PushExternalVideoFrame(ExternalVideoFrame frame)
        {
            if (Mode != VideoMode.External) return -1;
            var engine = IRtcEngine.QueryEngine();
            return engine?.PushVideoFrame(frame) ?? IRtcEngine.ErrorNoService;
        }

        public void ToggleVideo(bool enable)
        {
            // While blocked the camera stays off.
            if (IsVideoBlocked) return;
            IsLocalVideoEnabled = enable;
            IRtcEngine.QueryEngine()?.MuteLocalVideoStream(!enable);
            OnToggleVideo?.Invoke(enable);
        }

        public void BlockVideo(bool block)
        {
            if (block && IsLocalVideoEnabled) ToggleVideo(false);
            IsVideoBlocked = block;
            OnVideoBlocked?.Invoke(block);
        }

        public void SwitchCameraForMobile() => IRtcEngine.QueryEngine()?.SwitchCamera();

        public void ChangeVideoDevice(int deviceIndex)
        {
            if (deviceIndex < 0 || deviceIndex >= DeviceNames.Count) return;
            DeviceIndex = deviceIndex;
        }

        public void SetVideoQuality(VideoQuality videoQuality) => Quality = videoQuality;
    }
}
