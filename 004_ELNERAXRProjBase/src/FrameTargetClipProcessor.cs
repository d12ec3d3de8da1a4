/*
 * Aims the injected FrameCamera at a FrameTargetTrack's target with the clip's relative position
 * and direction. OnEnter starts a transition that lasts the rest of the clip. Internal_Evaluate
 * snaps the camera at once, and runs only while seeking at a time past the clip start.
 */
using UnityEngine;
using Zenject;

namespace ELNERA.XRProjBase
{
    [AnimationProcessorFor(typeof(FrameTargetClip))]
    public class FrameTargetClipProcessor : ClipProcessor<FrameTargetTrack, FrameTargetClip, XRScene>
    {
        [Inject]
        private FrameCamera _camera;

        protected override bool ShouldEvaluate(FrameTargetClip clip, PlayerState state, ref float normalizedTime)
        {
            // Needs both a seek and a time after the start; at 0 or earlier nothing is evaluated.
            return normalizedTime > 0 && state.Seek;
        }

        protected override void OnEnter(FrameTargetTrack track, FrameTargetClip clip, float normalizedTime)
        {
            base.OnEnter(track, clip, normalizedTime);

            // Example: entering at 0.25 of an 8-second clip gives a 6-second transition.
            var timeLeft = (1 - normalizedTime) * clip.Duration;
            Frame(clip, track.Target, timeLeft, clip.FocusDistance);
        }

        protected override void Internal_Evaluate(FrameTargetTrack track, FrameTargetClip clip, float normalizedTime, PlayerState state)
        {
            // A time of 0 makes the camera jump without a transition.
            Frame(clip, track.Target, 0, clip.FocusDistance);
        }

        private void Frame(FrameTargetClip clip, XRObject target, float time, float distance)
        {
            _camera.Frame(target.transform, clip.RelativePosition, clip.RelativeDirection, time, distance);
        }
    }
}
