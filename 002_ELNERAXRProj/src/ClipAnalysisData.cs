/*
 * Immutable value that bundles an animation, one of its tracks and one clip of that track as input
 * for animation analysis.
 */
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    public struct ClipAnalysisData : IClipAnalysisData
    {
        public XRAnimation Animation { get; }
        public ActionTrack Track { get; }
        public TimelineClip Clip { get; }

        public ClipAnalysisData(XRAnimation animation, ActionTrack track, TimelineClip clip)
        {
            Animation = animation;
            Track = track;
            Clip = clip;
        }
    }
}
