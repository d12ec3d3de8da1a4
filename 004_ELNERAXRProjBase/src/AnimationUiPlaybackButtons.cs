/*
 * Play/pause, stop and loop controls for the injected animation player. Button clicks call the
 * player, and player events change the play/pause icon and keep the loop toggle in step. The UI
 * listeners are added once in Awake. The player listeners follow the clip opening and closing
 * through the base class.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace ELNERA.XRProjBase
{
    public class AnimationUiPlaybackButtons : AnimationUIControl
    {
        [SerializeField, FormerlySerializedAs("PlayPauseButton")]
        Button _playPauseButton = null;
        [SerializeField, FormerlySerializedAs("PlayPauseImage")]
        Image _playPauseImage = null;
        [SerializeField, FormerlySerializedAs("StopButton")]
        Button _stopButton = null;
        [SerializeField, FormerlySerializedAs("LoopToggle")]
        Toggle _loopToggle = null;
        [SerializeField, FormerlySerializedAs("PlayIcon")]
        Sprite _playIcon = null;
        [SerializeField, FormerlySerializedAs("PauseIcon")]
        Sprite _pauseIcon = null;

        protected override void Awake()
        {
            // The base Awake caches the CanvasGroup and subscribes to the player, which can call
            // OnOpen before the buttons are wired below.
            base.Awake();
            
            _stopButton.onClick.AddListener(Stop);
            _loopToggle.onValueChanged.AddListener(SetLoop);
            _playPauseButton.onClick.AddListener(PlayPauseClick);
        }

        void SetLoop(bool loop)
        {
            Player.Loop = loop;
        }

        void Stop()
        {
            Player.Stop();
        }

        protected override void OnOpen(XRAnimation clip)
        {
            base.OnOpen(clip);
            // Without notify, so showing the player's state does not call SetLoop back into the
            // player.
            _loopToggle.SetIsOnWithoutNotify(Player.Loop);
            _playPauseImage.sprite = _playIcon;
        }

        protected override void OnClose()
        {
            base.OnClose();
            _playPauseImage.sprite = _playIcon;
        }

        protected override void OnStop()
        {
            // Stop resets by reusing the evaluate hook at time 0, which here only re-syncs the
            // toggle, and then shows the play icon.
            OnEvaluate(0f, default);
            OnPause();
        }

        protected override void OnPlay()
        {
            _playPauseImage.sprite = _pauseIcon;
        }

        protected override void OnPause()
        {
            _playPauseImage.sprite = _playIcon;
        }
        
        protected override void OnEvaluate(float time, PlayerState state)
        {
            // Re-read on every evaluation so the toggle follows Loop when it is changed by code
            // other than this toggle.
            _loopToggle.SetIsOnWithoutNotify(Player.Loop);
        }

        void PlayPauseClick()
        {
            // The one button switches on the current state: a click while playing pauses,
            // otherwise it plays.
            if (Player.IsPlaying)
                Player.Pause();
            else
                Player.Play();
        }

        /// <summary>
        /// Adds a clip-end subscription alongside the base events, and the remove below mirrors it.
        /// </summary>
        protected override void AddExtraPlayerEvents()
        {
            base.AddExtraPlayerEvents();
            Player.OnReachClipEnd.AddListener(OnReachClipEnd);
        }
        
        protected override void RemoveExtraPlayerEvents()
        {
            base.RemoveExtraPlayerEvents();
            Player.OnReachClipEnd.RemoveListener(OnReachClipEnd);
        }

        void OnReachClipEnd()
        {
            
        }
    }
}
