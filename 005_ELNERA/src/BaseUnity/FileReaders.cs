/*
 * Wraps a file source, either a file on disk or an in-memory byte array, as an IFileReader with a
 * name and a read-only stream. Extension methods lowercase the extension and read the whole stream
 * into a byte array, on the calling thread or a worker thread, then close or rewind it.
 */
using UnityEngine;

namespace ELNERA.BaseUnity
{
    public struct PhysicalFileReader : IFileReader, System.IDisposable
    {
        public string FileName { get; }
        public System.IO.Stream Stream { get; }

        public PhysicalFileReader(string path)
        {
            FileName = System.IO.Path.GetFileName(path);
            Stream = System.IO.File.OpenRead(path);
        }

        public void Dispose()
        {
            Stream.Dispose();
        }
    }

    public struct MemoryFileReader : IFileReader, System.IDisposable
    {
        public string FileName { get; }
        public System.IO.Stream Stream { get; }

        public MemoryFileReader(string fileName, byte[] bytes)
        {
            FileName = fileName;
            // The stream is not writable, and publiclyVisible set to true lets callers reach the
            // underlying array through GetBuffer.
            Stream = new System.IO.MemoryStream(bytes, 0, bytes.Length, false, true);
        }

        public void Dispose()
        {
            Stream.Dispose();
        }
    }

    public static class FileReaderExtensions
    {
        public static string GetExtension(this IFileReader reader)
        {
            // The leading dot is kept, so "Photo.PNG" gives ".png".
            return System.IO.Path.GetExtension(reader.FileName).ToLower();
        }

        public async static Cysharp.Threading.Tasks.UniTask<byte[]> ReadBytesAsync(this IFileReader reader, bool closeStream = true)
        {
            return await Cysharp.Threading.Tasks.UniTask.Run(() =>
            {
                return reader.ReadBytes(closeStream);
            });
        }

        public static byte[] ReadBytes(this IFileReader reader, bool closeStream = true)
        {
            var stream = reader.Stream;
            var br = new System.IO.BinaryReader(stream);
            // Reading starts at the current position, so a stream not at zero returns fewer bytes
            // than its length.
            var result = br.ReadBytes((int)stream.Length);
            if (closeStream)
            {
                // Disposing the BinaryReader also closes the stream it wraps.
                br.Dispose();
            }
            else
            {
                // Rewinding lets the same reader be read again from the start.
                stream.Position = 0;
            }
            return result;
        }
    }


}
