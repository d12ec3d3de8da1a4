// Stand-in for UnityEngine.Video: no video is decoded or drawn. A clip keeps its length and size; the
// player keeps a clock that runs while playing (as AudioSource's does) and its settings.
namespace UnityEngine.Video
{
    public enum VideoRenderMode { CameraFarPlane, CameraNearPlane, RenderTexture, MaterialOverride, APIOnly }

    public partial class VideoClip : Object
    {
        public string originalPath { get; set; }
        public double length { get; set; }
        public uint width { get; set; }
        public uint height { get; set; }
        public double frameRate { get; set; } = 30;
    }

    public partial class VideoPlayer : Behaviour
    {
        private bool _playing;
        private double _offset;
        private float _startedAt;

        public string url { get; set; }
        public VideoClip clip { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isLooping { get; set; }
        public VideoRenderMode renderMode { get; set; } = VideoRenderMode.MaterialOverride;
        public RenderTexture targetTexture { get; set; }
        public double length => clip != null ? clip.length : 0;
        /// <summary>
        /// True as soon as a clip or url is set; in Unity it turns true only once preparation ends,
        /// and Prepare here does nothing.
        /// </summary>
        public bool isPrepared => clip != null || !string.IsNullOrEmpty(url);
        public bool isPlaying => _playing && (isLooping || Elapsed < length || length == 0);
        public long frame
        {
            get => (long)(time * FrameRate);
            set => time = value / FrameRate;
        }

        private double FrameRate => clip?.frameRate ?? 30;

        private double Elapsed => _offset + (_playing ? Time.time - _startedAt : 0);

        public double time
        {
            get => isLooping && length > 0 ? Elapsed % length : length > 0 ? System.Math.Min(Elapsed, length) : Elapsed;
            set
            {
                _offset = value;
                _startedAt = Time.time;
            }
        }

        public void Prepare() { }

        public void Play()
        {
            if (!_playing && length > 0 && Elapsed >= length && !isLooping) _offset = 0;
            _startedAt = Time.time;
            _playing = isPrepared;
        }

        public void Pause()
        {
            _offset = time;
            _playing = false;
        }

        public void Stop()
        {
            _playing = false;
            _offset = 0;
        }
    }
}
