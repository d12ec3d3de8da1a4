namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Plays timeline tracks and clips through the processor registered for each item type.
    /// </summary>
    public interface IAnimationProcessorService
    {
        void Evaluate(TimelineTrack track, float time, PlayerState state);
        void Reset(TimelineTrack track);
        void Invert(TimelineTrack track);

        void Evaluate(ActionTrack track, TimelineClip clip, float normalizedTime, PlayerState state);
        void OnEnter(ActionTrack track, TimelineClip clip, float normalizedTime);
        void OnExit(ActionTrack track, TimelineClip clip, float normalizedTime = 1f);
        void Invert(TimelineClip clip);
    }
}
