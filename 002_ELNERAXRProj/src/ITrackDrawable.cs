/*
 * A timeline row drawable that has a settable IGroupDrawable parent and holds clip drawables. It
 * builds clips from TimelineNodes; adds, removes, lists and checks them; and validates a given
 * clip.
 */
using ELNERA.XRProjBase;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace ELNERA.XRProj
{
    public interface ITrackDrawable : IBaseTimelineDrawable
    {
        IGroupDrawable Parent { get; set; }
        void AddClip(IClipDrawable clip);
        void RemoveClip(IClipDrawable clip);
        IClipDrawable BuildClip(TimelineNode item);
        IEnumerable<IClipDrawable> GetClips();
        bool ContainsClip(IClipDrawable clip);
        bool ValidateClip(IClipDrawable clip);
    }
}
