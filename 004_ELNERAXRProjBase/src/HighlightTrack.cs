namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Represents a track item that flashes an <see cref="XRObject"/> by changing its <see cref="XRRenderer"/> components.
    /// </summary>
    public class HighlightTrack : ActionTrack<XRObject, HighlightClip> { }
}
