/*
 * Reads a zip entry as a file: the whole entry is unpacked into memory when the reader is built,
 * and the stream is given back already at its start.
 */
using System.IO;
using Ionic.Zip;
using ELNERA.BaseUnity;

namespace ELNERA.XRProjBase
{
    public struct ZipEntryReader : IFileReader
    {
        public string FileName { get; }
        public Stream Stream { get; }

        public ZipEntryReader(ZipEntry entry) : this()
        {
            Stream = new MemoryStream();
            entry.Extract(Stream);
            // Rewinds after extraction, which leaves the position at the end, so readers start at
            // the first byte.
            Stream.Position = 0;

            // Drops the folder part: "models/a.obj" becomes "a.obj".
            FileName = Path.GetFileName(entry.FileName);
        }

        public void Dispose()
        {
            // A default-constructed struct has no stream, hence the null check.
            Stream?.Dispose();
        }
    }
}
