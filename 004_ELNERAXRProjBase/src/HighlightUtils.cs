/*
 * Turns elapsed time into a repeating glow pulse and pushes a glow value onto renderers.
 * CalculateGlow wraps time into one blink period and reads a rise-and-fall curve, scaled by
 * MAX_GLOW. The two ApplyGlow overloads take either a ready glow value or time plus period.
 */
using UnityEngine;

namespace ELNERA.XRProjBase
{
    public class HighlightUtils
    {
        private const float MAX_GLOW = 0.5f;

        /// <summary>
        /// Rises from 0 to 1 at mid-period and falls back to 0 at the end.
        /// </summary>
        private static readonly AnimationCurve BlinkCurve = new AnimationCurve(new Keyframe(0,0), new Keyframe(0.5f,1), new Keyframe(1,0));

        /// <summary>
        /// Calculates the glow intensity based on the elapsed time during a blink effect.
        /// </summary>
        public static float CalculateGlow(float timeSinceStart, float blinkTimer)
        {
            // Example: time 1.2 with a 0.5 period gives 0.2 / 0.5 = 0.4, just before the peak. A
            // zero blinkTimer makes delta NaN.
            var delta = timeSinceStart % blinkTimer / blinkTimer;
            return BlinkCurve.Evaluate(delta) * MAX_GLOW;
        }

        public static void ApplyGlow(XRRenderer[] renderers, float glowFactor)
        {
            // Lets callers pass a cleared renderer cache without checking it first.
            if (renderers == null)
            {
                return;
            }

            foreach (var render in renderers)
            {
                render.SetGlow(glowFactor);
            }
        }

        public static void ApplyGlow(XRRenderer[] renderers, float timeSinceStart, float blinkTimer)
        {
            var glowFactor = CalculateGlow(timeSinceStart, blinkTimer);
            ApplyGlow(renderers, glowFactor);
        }
    }
}
