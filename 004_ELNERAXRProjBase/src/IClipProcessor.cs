/*
 * Handles one clip type on an action track: entering and leaving the clip, evaluating it at a
 * normalized time, and inverting it.
 */
namespace ELNERA.XRProjBase
{
    public interface IClipProcessor
    {
        void OnEnter(ActionTrack track, TimelineClip clip, float normalizedTime);
        void OnExit(ActionTrack track, TimelineClip clip, float normalizedTime);
        void Evaluate(ActionTrack track, TimelineClip clip, float normalizedTime, PlayerState state);
        void Invert(TimelineClip clip);
    }
}
