/*
 * Keeps its child controls in step with a MediaPlayer: Init subscribes to the player's
 * OnChangeMedia and applies its current state at once, and each change offers the playback to
 * every control, hiding those that do not take it.
 */
using UnityEngine;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// Shows the child controls that fit the player's current playback and hides the rest.
    /// </summary>
    public class PlaybackControlsManager : MonoBehaviour
    {
        private MediaPlayer _player;
        private MediaPlaybackControl[] _controls;

        public void Init(MediaPlayer player)
        {
            // Unsubscribing first keeps an earlier player from still driving these controls after
            // a second Init.
            if (_player != null)
                _player.OnChangeMedia -= OnChangeMedia;

            _player = player;
            // Inactive children are included, since hidden controls must be found to be shown
            // again.
            _controls = GetComponentsInChildren<MediaPlaybackControl>(true);
            _player.OnChangeMedia += OnChangeMedia;
            OnChangeMedia(_player.CurrentPlayback, _player.CurrentPlayback?.Media);
        }

        private void OnChangeMedia(IMediaPlayback playback, IMedia media)
        {
            foreach (var control in _controls)
            {
                // A null playback, sent after the player's Dispose, hides every control.
                if (playback == null || !control.Init(playback))
                    control.Dispose();
            }
        }
    }
}
