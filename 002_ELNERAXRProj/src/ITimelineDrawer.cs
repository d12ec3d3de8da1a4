/*
 * Displays at most one open timeline, which may be null, and can redraw it, refresh its tracks, or
 * clear it.
 */
using JetBrains.Annotations;

namespace ELNERA.XRProj
{
    public interface ITimelineDrawer
    {
        [CanBeNull]
        ITimelineDrawable Timeline { get; }
        void Redraw();
        void UpdateTracks();
        void OpenTimeline(ITimelineDrawable drawable);
        void Clear();
    }
}
