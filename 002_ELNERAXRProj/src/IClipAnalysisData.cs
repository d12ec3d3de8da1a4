using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    /// <summary>
    /// A clip of an animation with the track that holds it, as the animation checkers read it.
    /// </summary>
    public interface IClipAnalysisData
    {
        XRAnimation Animation { get; }
        ActionTrack Track { get; }
        TimelineClip Clip { get; }
    }
}
