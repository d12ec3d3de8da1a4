/*
 * A group drawable that represents a whole timeline and adds its total Duration.
 */
namespace ELNERA.XRProj
{
    public interface ITimelineDrawable : IGroupDrawable
    {
        float Duration { get; }
    }
}
