/*
 * Plays an AudioTrackClip through a pooled AudioPlayer. OnEnter spawns the player and stores it on
 * the track. Each Internal_Evaluate reconfigures the player, moves it to the clip time when
 * seeking, and plays or pauses it to match the player state. OnExit returns the player to the
 * pool. Evaluation happens only while normalizedTime is in the range from 0 up to but not
 * including 1.
 */
using UnityEngine;
using Zenject;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// The attribute binds this processor to AudioTrackClip.
    /// </summary>
    [AnimationProcessorFor(typeof(AudioTrackClip))]
    public class AudioClipProcessor : ClipProcessor<AudioTrack, AudioTrackClip, AxisTransform>
    {
        /// <summary>
        /// Filled by Zenject injection.
        /// </summary>
        [Inject]
        private IXRPoolService _poolService;

        protected override void OnEnter(AudioTrack track, AudioTrackClip clip, float normalizedTime)
        {
            base.OnEnter(track, clip, normalizedTime);

            // track.Player is the handoff between OnEnter, Internal_Evaluate and OnExit for this
            // track.
            var player = _poolService.Spawn<AudioPlayer>();
            track.Player = player;
        }

        protected override bool ShouldEvaluate(AudioTrackClip clip, PlayerState state, ref float normalizedTime)
        {
            // Half-open range: 0.999 is evaluated, but exactly 1 is not.
            return normalizedTime >= 0 && normalizedTime < 1;
        }

        protected override void Internal_Evaluate(AudioTrack track, AudioTrackClip trackClip, float normalizedTime, PlayerState state)
        {
            // A clip without media leaves the player unconfigured and silent.
            if (trackClip.AudioClip == null)
            {
                return;
            }

            var player = track.Player;
            // Done on every evaluation, so changes to clip volume or to the track's Spatial flag
            // apply on the next evaluation.
            ConfigurePlayer(track, trackClip);

            // Example: normalizedTime 0.5 on a 4-second clip gives 2 seconds.
            var timeSinceStart = normalizedTime * trackClip.Duration;

            // The playback position is forced only on seek; during normal play the player runs on
            // its own.
            if (state.Seek)
            {
                player.Time = timeSinceStart;
            }

            // Play starts only while inside the audio's length. With a 10-second clip and 3
            // seconds of audio, at 5 seconds nothing is started.
            if (!player.IsPlaying && state.IsPlaying && timeSinceStart < player.ClipLength)
            {
                player.Play();
            }
            else if (!state.IsPlaying && player.IsPlaying)
            {
                player.Pause();
            }
        }

        private void ConfigurePlayer(AudioTrack track, AudioTrackClip clip)
        {
            var player = track.Player;
            player.Clip = clip.AudioClip;
            player.Volume = clip.Volume;
            player.Spatial = track.Spatial;
            // The track target is cast to Component to reach its transform.
            player.Target = ((Component)track.Target).transform;
        }


        protected override void OnExit(AudioTrack track, AudioTrackClip clip, float normalizedTime)
        {
            base.OnExit(track, clip, normalizedTime);
            // Hands the player back to the pool; track.Player still refers to it afterwards.
            _poolService.DisposeObject(track.Player);
        }
    }
}
