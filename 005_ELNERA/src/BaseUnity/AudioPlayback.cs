using System;
using UnityEngine;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// Plays an audio asset through the AudioSource on this object, reporting each change of play
    /// state; reaching the end of the clip stops it.
    /// </summary>
    public class AudioPlayback : MediaPlayback<AudioAsset>, IPlayablePlayback
    {
        private AudioSource _source;

        public event Action<PlayState> OnChangePlayState;

        public PlayState State { get; private set; } = PlayState.Stopped;
        public bool IsPlaying => State == PlayState.Playing;
        public float Duration => Source.clip != null ? Source.clip.length : 0f;

        public virtual float Time
        {
            get => Source.time;
            set => Source.time = value;
        }

        public virtual float Volume
        {
            get => Source.volume;
            set => Source.volume = value;
        }

        private AudioSource Source
        {
            get
            {
                if (_source == null)
                    _source = GetComponent<AudioSource>() ?? gameObject.AddComponent<AudioSource>();
                return _source;
            }
        }

        protected override void OnSetMedia(AudioAsset media)
        {
            Stop();
            Source.clip = media.Target;
        }

        public virtual void Play()
        {
            Source.Play();
            SetState(PlayState.Playing);
        }

        public virtual void Pause()
        {
            Source.Pause();
            SetState(PlayState.Paused);
        }

        public virtual void Stop()
        {
            Source.Stop();
            SetState(PlayState.Stopped);
        }

        private void Update()
        {
            if (State == PlayState.Playing && !Source.isPlaying)
                SetState(PlayState.Stopped);
        }

        private void SetState(PlayState state)
        {
            if (State == state)
                return;
            State = state;
            OnChangePlayState?.Invoke(state);
        }

        public override void Dispose()
        {
            Stop();
            Source.clip = null;
            base.Dispose();
        }
    }
}
