/*
 * Keeps a video's play state and clock in step: Play, Pause and Stop only change the state, Update
 * advances the clock by frame time while playing, and SetState raises OnChangePlayState once for
 * each real change of state.
 */
using System;
using UnityEngine;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// Plays a video asset. Nothing is decoded or drawn here: the playback keeps the video's clock,
    /// which runs while playing and stops at the video's end.
    /// </summary>
    public class VideoPlayback : MediaPlayback<VideoAsset>, IPlayablePlayback
    {
        private float _time;

        public event Action<PlayState> OnChangePlayState;

        public PlayState State { get; private set; } = PlayState.Stopped;
        public bool IsPlaying => State == PlayState.Playing;
        /// <summary>
        /// With no media or no target this is 0, so Time clamps to 0 and a Play ends on the next
        /// Update.
        /// </summary>
        public float Duration => Media != null && Media.Target != null ? Media.Target.Duration : 0f;
        public virtual float Volume { get; set; } = 1f;

        /// <summary>
        /// Kept between 0 and the video's duration.
        /// </summary>
        public virtual float Time
        {
            get => _time;
            set => _time = Mathf.Clamp(value, 0f, Duration);
        }

        protected override void OnSetMedia(VideoAsset media)
        {
            // New media always rewinds to 0 and stops; if playback was already stopped, no event
            // is raised.
            Stop();
        }

        public virtual void Play()
        {
            SetState(PlayState.Playing);
        }

        public virtual void Pause()
        {
            SetState(PlayState.Paused);
        }

        public virtual void Stop()
        {
            // The clock is reset before the state changes, so listeners of the Stopped event
            // already read 0.
            _time = 0f;
            SetState(PlayState.Stopped);
        }

        private void Update()
        {
            if (State != PlayState.Playing)
            {
                return;
            }

            _time += UnityEngine.Time.deltaTime;
            // Example: duration 10, time 9.98 and deltaTime 0.033 give 10.013, which is snapped to
            // 10 and stops. The clock stays at the end here, while Stop rewinds it.
            if (_time >= Duration)
            {
                _time = Duration;
                SetState(PlayState.Stopped);
            }
        }

        private void SetState(PlayState state)
        {
            // Repeated calls with the same state raise nothing.
            if (State == state)
            {
                return;
            }

            State = state;
            OnChangePlayState?.Invoke(state);
        }

        public override void Dispose()
        {
            // Listeners hear Stopped and the clock is back at 0 before the base class disposes.
            Stop();
            base.Dispose();
        }
    }
}
