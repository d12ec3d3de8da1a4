using System;
using UnityEngine;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// Opens media on the child playback made for its type and hides the others.
    /// </summary>
    public class MediaPlayer : MonoBehaviour
    {
        /// <summary>
        /// Raised with the playback and the media after a successful Open, and with nulls after
        /// Dispose.
        /// </summary>
        public event Action<IMediaPlayback, IMedia> OnChangeMedia;

        public MediaPlayback CurrentPlayback { get; private set; }

        private MediaPlayback[] _playbacks;

        private MediaPlayback[] Playbacks => _playbacks ??= GetComponentsInChildren<MediaPlayback>(true);

        /// <summary>
        /// Returns false, leaving the current media, when there is no media or no playback takes its kind.
        /// </summary>
        public bool Open(IMedia media)
        {
            if (media == null)
                return false;

            var playback = Array.Find(Playbacks, p => p.MediaType.IsInstanceOfType(media));
            if (playback == null)
            {
                Debug.LogWarning($"No playback for media {media.Name} ({media.GetType().Name})");
                return false;
            }

            if (CurrentPlayback != null && CurrentPlayback != playback)
                CurrentPlayback.Dispose();

            CurrentPlayback = playback;
            playback.Media = media;
            OnChangeMedia?.Invoke(playback, media);
            return true;
        }

        public T GetPlayback<T>() where T : class => CurrentPlayback as T;

        public void Dispose()
        {
            if (CurrentPlayback == null)
                return;
            CurrentPlayback.Dispose();
            CurrentPlayback = null;
            OnChangeMedia?.Invoke(null, null);
        }
    }
}
