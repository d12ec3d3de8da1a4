using UnityEngine;

namespace ELNERA.XRProj
{
    /// <summary>
    /// A clip on a track row: it spans Start to Start + Duration.
    /// </summary>
    public interface IClipDrawable : IBaseTimelineDrawable
    {
        float Start { get; set; }
        float Duration { get; set; }
        bool CanScale { get; }
        Color BaseColor { get; }
    }
}
