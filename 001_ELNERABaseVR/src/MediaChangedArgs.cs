/*
 * Immutable pair of source and media ids passed with CanvasScreen.OnMediaChanged; Deconstruct lets
 * it be unpacked into two variables.
 */
namespace ELNERA.BaseVR
{
    public struct MediaChangedArgs
    {
        public string SourceId { get; }
        public string MediaId { get; }

        public MediaChangedArgs(string sourceId, string mediaId)
        {
            SourceId = sourceId;
            MediaId = mediaId;
        }

        public void Deconstruct(out string sourceId, out string mediaId)
        {
            sourceId = SourceId;
            mediaId = MediaId;
        }
    }
}
