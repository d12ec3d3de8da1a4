/*
 * Blinks the glow on all XRRenderers under a HighlightTrack's target. OnEnter caches the renderers
 * on the clip. Internal_Evaluate converts clip time into a glow value through HighlightUtils and
 * applies it. OnExit sets the glow to 0 and drops the cache.
 */
namespace ELNERA.XRProjBase
{
    [AnimationProcessorFor(typeof(HighlightClip))]
    public class HighlightClipProcessor : ClipProcessor<HighlightTrack, HighlightClip, XRObject>
    {
        protected override void OnEnter(HighlightTrack track, HighlightClip clip, float normalizedTime)
        {
            // Cached once per entry, so renderers added later are not affected until the next
            // entry.
            clip.Renders = track.Target.GetComponentsInChildren<XRRenderer>();
        }

        protected override void Internal_Evaluate(HighlightTrack track, HighlightClip clip, float normalizedTime, PlayerState state)
        {
            // normalizedTime times Duration converts clip progress into elapsed seconds.
            var glowFactor = HighlightUtils.CalculateGlow(normalizedTime * clip.Duration, clip.BlinkTimer);
            SetGlowFactor(clip, glowFactor);
        }

        protected override void OnExit(HighlightTrack track, HighlightClip clip, float normalizedTime)
        {
            SetGlowFactor(clip, 0);
            // Once this is null, ApplyGlow does nothing until OnEnter fills it again.
            clip.Renders = null;
        }

        private static void SetGlowFactor(HighlightClip clip, float glowFactor)
        {
            HighlightUtils.ApplyGlow(clip.Renders, glowFactor);
        }
    }
}
