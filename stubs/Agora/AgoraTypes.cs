// Stand-in for the Agora RTC SDK's types (agora_gaming_rtc) that the call service interfaces name:
// the event handler shapes, the statistics and frames they carry, and the video surface component.
// There is no Agora service here; nothing raises these events.
using UnityEngine;

namespace agora_gaming_rtc
{
    public enum USER_OFFLINE_REASON { QUIT = 0, DROPPED = 1, BECOME_AUDIENCE = 2 }

    public struct AudioVolumeInfo
    {
        public uint uid;
        public uint volume;
        public uint vad;
        public string channelId;
    }

    public struct RtcStats
    {
        public uint duration;
        public uint userCount;
    }

    public class ExternalVideoFrame
    {
        public byte[] buffer;
        public int stride;
        public int height;
        public int rotation;
        public long timestamp;
    }

    public delegate void OnJoinChannelSuccessHandler(string channelName, uint uid, int elapsed);
    public delegate void OnLeaveChannelHandler(RtcStats stats);
    public delegate void OnUserJoinedHandler(uint uid, int elapsed);
    public delegate void OnUserOfflineHandler(uint uid, USER_OFFLINE_REASON reason);
    public delegate void OnVolumeIndicationHandler(AudioVolumeInfo[] speakers, int speakerNumber, int totalVolume);

    /// <summary>Shows a user's video on its object's renderer; with no service, it keeps its settings only.</summary>
    public partial class VideoSurface : MonoBehaviour
    {
        public uint Uid { get; private set; }
        public bool Enabled { get; private set; } = true;

        public void SetForUser(uint uid) => Uid = uid;

        public void SetEnable(bool enable) => Enabled = enable;

        public uint GameFps { get; private set; }

        public void SetGameFps(uint fps) => GameFps = fps;

        public AgoraVideoSurfaceType SurfaceType { get; private set; }

        public void SetVideoSurfaceType(AgoraVideoSurfaceType type) => SurfaceType = type;
    }
}
