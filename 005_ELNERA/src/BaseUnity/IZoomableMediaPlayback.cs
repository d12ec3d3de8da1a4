using UnityEngine;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// A playback whose content can be zoomed and scrolled inside its viewport; the scroll runs
    /// from 0 to 1 on each axis.
    /// </summary>
    public interface IZoomableMediaPlayback : IMediaPlayback
    {
        float Zoom { get; set; }
        Vector2 NormalizedScroll { get; set; }
        Vector2 GetViewportSize();
        Vector2 GetContentSize();
    }
}
