/*
 * What a timeline selection holds: nothing, frames, clips or tracks.
 */
namespace ELNERA.XRProj
{
    public enum SelectionType
    {
        NONE,
        FRAME,
        CLIP,
        TRACK
    }
}
