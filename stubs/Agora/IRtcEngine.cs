// Stand-in for the Agora RTC engine (agora_gaming_rtc.IRtcEngine): there is no Agora service here.
// The engine can be made and configured, but joining a channel is refused, so no call is ever
// connected and none of its events is raised.
using System;

namespace agora_gaming_rtc
{
    public enum VIDEO_PROFILE_TYPE { VIDEO_PROFILE_LANDSCAPE_360P = 30, VIDEO_PROFILE_LANDSCAPE_720P = 50 }
    public enum ENCRYPTION_MODE { AES_128_XTS = 1, AES_128_ECB = 2, AES_256_XTS = 3 }
    public enum AgoraVideoSurfaceType { Renderer = 0, RawImage = 1 }

    [Flags]
    public enum LOG_FILTER { OFF = 0, DEBUG = 0x080f, INFO = 0x000f, WARNING = 0x000e, ERROR = 0x000c, CRITICAL = 0x0008 }

    public struct EncryptionConfig
    {
        public ENCRYPTION_MODE encryptionMode;
        public string encryptionKey;
    }

    public partial class IRtcEngine
    {
        /// <summary>Agora's ERR_NOT_READY: the SDK is not in the right state (here: no service).</summary>
        public const int ErrorNoService = -3;

        private static IRtcEngine _instance;

        public OnJoinChannelSuccessHandler OnJoinChannelSuccess;
        public OnLeaveChannelHandler OnLeaveChannel;
        public OnUserJoinedHandler OnUserJoined;
        public OnUserOfflineHandler OnUserOffline;
        public OnVolumeIndicationHandler OnVolumeIndication;

        public string AppId { get; private set; }
        public bool VideoEnabled { get; private set; }
        public bool LocalAudioMuted { get; private set; }

        public static IRtcEngine GetEngine(string appId) => _instance ??= new IRtcEngine { AppId = appId };

        public static IRtcEngine QueryEngine() => _instance;

        public static void Destroy() => _instance = null;

        public static string GetErrorDescription(int code) => code == ErrorNoService ? "no Agora service is reachable from here" : "error " + code;

        public int SetLogFilter(LOG_FILTER filter) => 0;
        public int EnableVideo() { VideoEnabled = true; return 0; }
        public int EnableVideoObserver() => 0;
        public int DisableVideoObserver() => 0;
        public int EnableLocalVideo(bool enabled) => 0;
        public int SetVideoProfile(VIDEO_PROFILE_TYPE profile, bool swapWidthAndHeight) => 0;
        public int EnableAudioVolumeIndication(int interval, int smooth, bool reportVad) => 0;
        public int EnableEncryption(bool enabled, EncryptionConfig config) => 0;
        public int MuteLocalAudioStream(bool mute) { LocalAudioMuted = mute; return 0; }

        /// <summary>Refused: there is no service to join.</summary>
        public int JoinChannel(string channelName, string info, uint uid) => ErrorNoService;

        public int LeaveChannel() => 0;
        public int EnableLocalVideo(bool enabled, bool unused) => 0;
        public int MuteLocalVideoStream(bool mute) => 0;
        public int SwitchCamera() => 0;

        /// <summary>Refused: no channel is ever joined, so there is nobody to send the frame to.</summary>
        public int PushVideoFrame(ExternalVideoFrame frame) => ErrorNoService;
    }
}
