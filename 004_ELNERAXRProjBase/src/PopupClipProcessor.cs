/*
 * Drives a pooled XRPopup from the popup clips of a PopupTrack, with the track's Popup property as
 * the state shared between the steps. Entering a clip spawns a popup if the track has none and
 * shows it at the track target; evaluating pushes the clip's media into it and keeps video
 * playback in step with timeline time; exiting detaches the popup from the track, starts hiding it
 * and gives it back to the pool once it is fully hidden.
 */
using ELNERA.BaseUnity;
using Zenject;

namespace ELNERA.XRProjBase
{
    [AnimationProcessorFor(typeof(PopupClip))]
    public class PopupClipProcessor : ClipProcessor<PopupTrack, PopupClip, AxisTransform>
    {
        [Inject]
        IXRPoolService _poolService;
        protected override void OnEnter(PopupTrack track, PopupClip clip, float normalizedTime)
        {
            PopupSettings settings = track.Settings;

            if (track.Popup == null)
            {
                // One popup per track, reused by later clips until OnExit clears it.
                track.Popup = _poolService.Spawn<XRPopup>();
            }

            XRPopup popup = track.Popup;
            if (!popup.IsVisible)
            {
                popup.Show(track.Target, settings);
            }
            
            // Entering at time 0 leaves the first update to regular evaluation; entering part-way,
            // e.g. after a seek, applies the media at once.
            if (normalizedTime > 0)
            {
                // The user stepped into a point
                Internal_Evaluate(track, clip, normalizedTime, new PlayerState(isPlaying: true));
            }
        }

        protected override void OnExit(PopupTrack track, PopupClip clip, float normalizedTime)
        {
            // Cleanup
            // Just free up the reference
            XRPopup popup = track.Popup;

            if (popup == null)
            {
                return;
            }
            
            // Cleared before Hide so the next OnEnter spawns a fresh popup instead of reusing one
            // that is fading out.
            track.Popup = null;
            
            // Start fade, then destroy
            popup.Hide();

            // Destroy only when fully hidden
            _poolService.DisposeWhen(popup, () => popup.IsFullyHidden);
        }

        protected override void Internal_Evaluate(PopupTrack track, PopupClip clip, float normalizedTime, PlayerState state)
        {
            XRPopup popup = track.Popup;
            IMedia target = clip.TargetMedia;
            // With no media selected, e.g. an empty image slot, the popup keeps what it showed
            // before.
            if (target == null)
            {
                return;
            }
            
            popup.SetMedia(target);

            // Sync playback with the clip time
            if (clip.Type == PopupMediaType.Video)
            {
                VideoPlayback playback = popup.GetPlayback<VideoPlayback>();

                if (state.Seek)
                {
                    // Normalized time converted to seconds, e.g. 0.5 on a 10 s clip seeks to 5 s.
                    playback.Time = normalizedTime * clip.Duration;
                }
                
                // A paused timeline pauses the video; Play is called only when the video is not
                // already playing.
                if (!state.IsPlaying)
                {
                    playback.Pause();
                }
                else if(!playback.IsPlaying)
                {
                    playback.Play();
                }
                
                playback.Volume = clip.Volume;
            }
        }
    }
}
