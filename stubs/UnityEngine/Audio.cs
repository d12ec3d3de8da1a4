// Stand-in for UnityEngine.AudioClip, AudioSource and Microphone: clips hold their samples (WAV is
// read directly, OGG through NVorbis); a source keeps its clip and play state but makes no sound;
// there is no microphone. A source keeps time as it plays. AudioSettings reports the usual output
// rate of 48 kHz, as there is no output device.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }
    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

    public partial class AudioClip : Object
    {
        private float[] _data = new float[0];

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;
        /// <summary>
        /// This is always Loaded, even for an empty clip, whereas a Unity clip can also report
        /// Unloaded, Loading or Failed.
        /// </summary>
        public AudioDataLoadState loadState => AudioDataLoadState.Loaded;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // The stream argument is ignored, so the clip always keeps all lengthSamples times
            // channels values in memory, unlike a streamed Unity clip.
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, _data = new float[lengthSamples * channels] };
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            // Values that would go past the clip's end are dropped, and the call always returns
            // true; Unity instead wraps such data round to the start of the clip.
            Array.Copy(data, 0, _data, offsetSamples * channels, Math.Min(data.Length, _data.Length - offsetSamples * channels));
            return true;
        }

        public bool GetData(float[] data, int offsetSamples)
        {
            // A read past the clip's end fills only the front of data and leaves the rest as it
            // was; Unity wraps round and goes on reading from the clip's start.
            Array.Copy(_data, offsetSamples * channels, data, 0, Math.Min(data.Length, _data.Length - offsetSamples * channels));
            return true;
        }

        /// <summary>Decodes WAV or OGG Vorbis bytes; throws InvalidDataException for anything else.</summary>
        internal static AudioClip Decode(byte[] bytes, AudioType type, string name)
        {
            switch (type)
            {
                case AudioType.WAV: return DecodeWav(bytes, name);
                case AudioType.OGGVORBIS: return DecodeOgg(bytes, name);
                default: throw new InvalidDataException($"Audio type {type} cannot be decoded");
            }
        }

        private static AudioClip DecodeOgg(byte[] bytes, string name)
        {
            using var vorbis = new NVorbis.VorbisReader(new MemoryStream(bytes), true);
            var data = new float[vorbis.TotalSamples * vorbis.Channels];
            int read = 0, n;
            while (read < data.Length && (n = vorbis.ReadSamples(data, read, data.Length - read)) > 0)
                read += n;
            var clip = Create(name, (int)vorbis.TotalSamples, vorbis.Channels, vorbis.SampleRate, false);
            clip.SetData(data, 0);
            return clip;
        }

        /// <summary>RIFF WAVE with PCM (8, 16, 24 or 32 bit) or 32-bit float samples.</summary>
        private static AudioClip DecodeWav(byte[] bytes, string name)
        {
            using var reader = new BinaryReader(new MemoryStream(bytes));
            if (bytes.Length < 12 || Encoding.ASCII.GetString(bytes, 0, 4) != "RIFF" || Encoding.ASCII.GetString(bytes, 8, 4) != "WAVE")
                throw new InvalidDataException("Not a RIFF WAVE file");

            reader.BaseStream.Position = 12;
            int format = 0, channelCount = 0, rate = 0, bits = 0;
            while (reader.BaseStream.Position + 8 <= bytes.Length)
            {
                var id = Encoding.ASCII.GetString(reader.ReadBytes(4));
                var size = reader.ReadInt32();
                var start = reader.BaseStream.Position;
                if (id == "fmt ")
                {
                    format = reader.ReadInt16();
                    channelCount = reader.ReadInt16();
                    rate = reader.ReadInt32();
                    reader.ReadInt32();
                    reader.ReadInt16();
                    bits = reader.ReadInt16();
                }
                else if (id == "data")
                {
                    if (channelCount == 0) throw new InvalidDataException("WAVE data before its format");
                    var bytesPerSample = bits / 8;
                    var count = Math.Min(size, bytes.Length - (int)start) / bytesPerSample;
                    var data = new float[count];
                    for (int i = 0; i < count; i++) data[i] = ReadSample(reader, format, bits);
                    var clip = Create(name, count / channelCount, channelCount, rate, false);
                    clip.SetData(data, 0);
                    return clip;
                }
                reader.BaseStream.Position = start + size + (size & 1);
            }
            throw new InvalidDataException("WAVE file without data");
        }

        private static float ReadSample(BinaryReader reader, int format, int bits)
        {
            if (format == 3 && bits == 32) return reader.ReadSingle();
            switch (bits)
            {
                case 8: return (reader.ReadByte() - 128) / 128f;
                case 16: return reader.ReadInt16() / 32768f;
                case 24:
                    var b = reader.ReadBytes(3);
                    return ((b[2] << 24) | (b[1] << 16) | (b[0] << 8)) / 2147483648f;
                case 32: return reader.ReadInt32() / 2147483648f;
                default: throw new InvalidDataException($"{bits}-bit WAVE samples are not supported");
            }
        }
    }

    /// <summary>
    /// Plays no sound, but keeps a play clock: while playing, time runs with Time.time (times
    /// pitch) and playing ends at the clip's end unless it loops.
    /// </summary>
    public partial class AudioSource : Behaviour
    {
        private bool _playing;
        private float _offset;
        private float _startedAt;

        public AudioClip clip { get; set; }
        /// <summary>
        /// Any value is kept as set, while Unity clamps the volume to the range 0 to 1.
        /// </summary>
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool spatialize { get; set; }
        public float spatialBlend { get; set; }

        private float Elapsed => _playing ? _offset + (Time.time - _startedAt) * pitch : _offset;
        private float Length => clip != null ? clip.length : 0f;

        public float time
        {
            get => loop && Length > 0f ? Elapsed % Length : Mathf.Min(Elapsed, Length);
            set { _offset = value; _startedAt = Time.time; }
        }

        public bool isPlaying => _playing && (loop || Elapsed < Length);

        /// <summary>Starts from the current time (0 after Stop or at the end of the clip).</summary>
        public void Play()
        {
            if (!isPlaying && Elapsed >= Length && !loop) _offset = 0f;
            _startedAt = Time.time;
            _playing = clip != null;
        }

        public void Pause() { _offset = time; _playing = false; }
        public void Stop() { _playing = false; _offset = 0f; }
    }

    public partial class Microphone
    {
        public static string[] devices => new string[0];
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency) => null;
        public static void End(string deviceName) { }
        public static bool IsRecording(string deviceName) => false;
        public static int GetPosition(string deviceName) => 0;
        public static void GetDeviceCaps(string deviceName, out int minFreq, out int maxFreq) { minFreq = 0; maxFreq = 0; }
    }

    public static class AudioSettings
    {
        public static int outputSampleRate => 48000;
    }
}
