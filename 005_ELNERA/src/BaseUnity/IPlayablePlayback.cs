using System;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// A playback of media that runs over time, reporting each change of its play state.
    /// </summary>
    public interface IPlayablePlayback : IMediaPlayback
    {
        event Action<PlayState> OnChangePlayState;
        void Play();
        void Pause();
        void Stop();
    }
}
