/*
 * Teleports the injected FrameCamera to a HotspotTrack's Hotspot. OnEnter moves over the time left
 * in the clip. Internal_Evaluate jumps at once, and runs only while seeking past the clip start.
 * The focus distance comes from the hotspot and the spaced flag from the clip.
 */
using Zenject;

namespace ELNERA.XRProjBase
{
    [AnimationProcessorFor(typeof(HotspotClip))]
    public class HotspotClipProcessor : ClipProcessor<HotspotTrack, HotspotClip, Hotspot>
    {
        [Inject]
        private FrameCamera _camera;

        protected override bool ShouldEvaluate(HotspotClip clip, PlayerState state, ref float normalizedTime)
        {
            // When the player is seeking in a backward move, this clip shouldn't to be evaluated.
            return normalizedTime > 0 && state.Seek;
        }

        protected override void OnEnter(HotspotTrack track, HotspotClip clip, float normalizedTime)
        {
            base.OnEnter(track, clip, normalizedTime);
            // Example: entering at 0.5 of a 4-second clip gives a 2-second move.
            var timeLeft = (1 - normalizedTime) * clip.Duration;
            Teleport(track.Target, timeLeft, clip.Spaced);
        }

        protected override void Internal_Evaluate(HotspotTrack track, HotspotClip clip, float normalizedTime, PlayerState state)
        {
            Teleport(track.Target, 0, clip.Spaced);
        }

        private void Teleport(Hotspot hotspot, float time, bool spaced)
        {
            // The focus distance comes from the hotspot itself, not from the clip.
            _camera.Teleport(hotspot, time, hotspot.FocusDistance, spaced);
        }
    }
}
