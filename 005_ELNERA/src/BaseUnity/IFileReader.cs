using System.IO;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// A named stream of file content that an importer reads: a file on disk, bytes in memory or a
    /// zip entry.
    /// </summary>
    public interface IFileReader
    {
        string FileName { get; }
        Stream Stream { get; }
    }
}
