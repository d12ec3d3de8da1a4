/*
 * Drives a named clip on an ExternalAnimator. ShouldEvaluate always returns true, so
 * Internal_Evaluate runs at every time and can switch the clip off as well as on. The clip is
 * active when the base loopable check accepts the time, or when the time is outside the clip on a
 * side set to Clamp.
 */
using UnityEngine;

namespace ELNERA.XRProjBase
{
    [AnimationProcessorFor(typeof(ExternalAnimationClip))]
    public class ExternalAnimationClipProcessor : LoopableClipProcessor<ExternalAnimationTrack, ExternalAnimationClip, ExternalAnimator>
    {
        protected override void Internal_Evaluate(ExternalAnimationTrack track, ExternalAnimationClip clip, float normalizedTime, PlayerState state)
        {
            var target = track.Target;
            
            // The base check gets normalizedTime by ref, so the time passed to EvaluateClip
            // afterwards is whatever that check leaves.
            var isActive = base.ShouldEvaluate(clip, state, ref normalizedTime);
            // Clamp keeps the clip active before its start and after its end.
            if (normalizedTime < 0 && clip.PreExtrapolate == LoopMode.Clamp)
            {
                isActive = true;
            }
            if (normalizedTime > 1 && clip.PostExtrapolate == LoopMode.Clamp)
            {
                isActive = true;
            }

            var clipName = track.ClipName;
            // Called on every evaluation, so an inactive result switches the named clip off.
            target.SetActive(clipName, isActive);
            if (isActive)
            {
                target.EvaluateClip(clipName, normalizedTime);
            }
        }

        /// <summary>
        /// Returning true keeps Internal_Evaluate running outside the clip, so it can deactivate
        /// the clip there.
        /// </summary>
        protected override bool ShouldEvaluate(ExternalAnimationClip clip, PlayerState state, ref float normalizedTime)
        {
            return true;
        }
    }
}
