using ELNERA.BaseUnity;

namespace ELNERA.XRProj
{
    /// <summary>
    /// A media file of the media library (the media twin of LibraryModelData): its id, where it
    /// lies, and its asset once loaded.
    /// </summary>
    public class LibraryMediaData
    {
        public string Id { get; }
        public string Path { get; set; }
        public MediaAsset Asset { get; set; }
        public bool IsLoaded { get; set; }

        public LibraryMediaData(string id, string path)
        {
            Id = id;
            Path = path;
        }
    }
}
