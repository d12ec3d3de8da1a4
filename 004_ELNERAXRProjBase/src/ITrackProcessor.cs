/*
 * Evaluates a track at a time, resets what it changed, or inverts it.
 */
namespace ELNERA.XRProjBase
{
    public interface ITrackProcessor
    {
        void Reset(TimelineTrack track);
        void Invert(TimelineTrack track);
        void Evaluate(TimelineTrack track, float time, PlayerState state);
    }
}
