/*
 * Extends the base clip processor so loopable clips keep evaluating outside their 0–1 range. When
 * the base declines, the clip's pre or post LoopMode decides: None stops evaluation on that side,
 * while any other mode rewrites normalizedTime through LoopFunctions and returns true, so
 * Internal_Evaluate receives the folded value.
 */
using UnityEngine;

namespace ELNERA.XRProjBase
{
    public abstract class LoopableClipProcessor<TTrack, TClip, TTarget> : ClipProcessor<TTrack, TClip, TTarget> 
        where TTrack : ActionTrack<TTarget, TClip> 
        where TClip : LoopableClip
        where TTarget : Component
    {
        protected override bool ShouldEvaluate(TClip clip, PlayerState state, ref float normalizedTime)
        {
            // When the base accepts, normalizedTime is left untouched.
            if (base.ShouldEvaluate(clip, state, ref normalizedTime))
            {
                return true;
            }
            
            // If before or after the timeline regions, decide whether to extrapolate or not
            if (clip.PreExtrapolate == LoopMode.None && normalizedTime < 0)
            {
                // Do not extrapolate
                return false;
            }
                
            if (clip.PostExtrapolate == LoopMode.None && normalizedTime > 1)
            {
                // Do not extrapolate
                return false;
            }

            // Extrapolate
            if (normalizedTime < 0)
            {
                // E.g. Loop turns -0.25 into 0.75, Clamp turns it into 0.
                normalizedTime = LoopFunctions.Evaluate(clip.PreExtrapolate, normalizedTime);
                return true;
            }
            
            if (normalizedTime > 1)
            {
                normalizedTime = LoopFunctions.Evaluate(clip.PostExtrapolate, normalizedTime);
                return true;
            }

            // Reached only when the time lies within 0–1 yet the base rejected it, so that
            // rejection stands.
            return false;
        }
    }
}
