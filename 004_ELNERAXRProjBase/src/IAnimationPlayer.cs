/*
 * Adds playback to a player of animations: time, playing and looping state, an event for each
 * transition and each evaluation, and play, pause, stop and seek.
 */
using UnityEngine.Events;

namespace ELNERA.XRProjBase
{
    public interface IAnimationPlayer : ITimelinePlayer<XRAnimation>
    {
        float Time { get; }
        bool IsPlaying { get; }
        bool Loop { get; set; }

        UnityEvent OnPrePlay { get; }
        UnityEvent OnPlay { get; }
        UnityEvent OnPause { get; }
        UnityEvent OnStop { get; }
        UnityEvent OnReachClipEnd { get; }
        UnityEvent<float, PlayerState> OnEvaluate { get; }

        void Play();
        void Pause();
        void Stop();
        void Seek(float time);
    }
}
