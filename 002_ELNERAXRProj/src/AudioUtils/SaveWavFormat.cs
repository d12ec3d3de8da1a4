/*
 * Encodes an AudioClip as an in-memory WAV file. It reads every interleaved sample, writes the
 * 44-byte RIFF header, then writes each sample as 16-bit little-endian PCM. A null clip returns
 * false with null data.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace ELNERA.AudioUtils
{
    /// <summary>
    /// Writes an audio clip as a WAV file: 16-bit PCM with the clip's channels and rate.
    /// </summary>
    public static class SaveWavFormat
    {
        private const int HEADER_SIZE = 44;

        public static bool Save(AudioClip clip, out byte[] data)
        {
            data = null;
            if (clip == null)
            {
                return false;
            }

            var samples = new float[clip.samples * clip.channels];
            clip.GetData(samples, 0);

            using var stream = new MemoryStream(HEADER_SIZE + samples.Length * 2);
            using var writer = new BinaryWriter(stream);
            var dataSize = samples.Length * 2;
            writer.Write(Encoding.ASCII.GetBytes("RIFF"));
            // The RIFF size counts every byte after the first 8: for example, 1000 stereo frames
            // give 2000 samples, a dataSize of 4000 and a field of 4036.
            writer.Write(HEADER_SIZE - 8 + dataSize);
            writer.Write(Encoding.ASCII.GetBytes("WAVE"));
            writer.Write(Encoding.ASCII.GetBytes("fmt "));
            writer.Write(16);
            writer.Write((short)1);
            writer.Write((short)clip.channels);
            writer.Write(clip.frequency);
            // The byte rate is frequency times channels times 2 bytes, so 44100 Hz stereo gives
            // 176400.
            writer.Write(clip.frequency * clip.channels * 2);
            writer.Write((short)(clip.channels * 2));
            writer.Write((short)16);
            writer.Write(Encoding.ASCII.GetBytes("data"));
            writer.Write(dataSize);
            foreach (var sample in samples)
            {
                // Clamping keeps loud samples from overflowing the short cast; a sample of 0.5
                // scales to 16383.5, which rounds to the even value 16384.
                writer.Write((short)Math.Round(Mathf.Clamp(sample, -1f, 1f) * short.MaxValue));
            }

            writer.Flush();
            data = stream.ToArray();
            return true;
        }
    }
}
