/*
 * Animates renderer colors on a ColorTrack's XRObject. ShouldEvaluate drops times outside the clip
 * when that side's extrapolation is NoEvaluate. Internal_Evaluate restores the original colors for
 * RestoreColor. Otherwise it blends from StartColor to EndColor inside the clip, or holds an
 * endpoint color for Keep. SetColorMaterials writes the color to each material, optionally
 * multiplied by the renderer's own material color, and switches the material to transparent when
 * needed.
 */
using UnityEngine;
using ELNERA.BaseUnity;

namespace ELNERA.XRProjBase
{
    [AnimationProcessorFor(typeof(ColorClip))]
    public class ColorClipProcessor : ClipProcessor<ColorTrack, ColorClip, XRObject>
    {
        /// <summary>
        /// Times 0 and 1, and everything between them, always pass; only out-of-range times can be
        /// rejected.
        /// </summary>
        protected override bool ShouldEvaluate(ColorClip clip, PlayerState state, ref float normalizedTime)
        {
            if (normalizedTime < 0 && clip.PreExtrapolate == ColorClipExtrapolation.NoEvaluate)
            {
                return false;
            }

            if (normalizedTime > 1 && clip.PostExtrapolate == ColorClipExtrapolation.NoEvaluate)
            {
                return false;
            }

            return true;
        }

        protected override void Internal_Evaluate(ColorTrack track, ColorClip clip, float normalizedTime, PlayerState state)
        {
            // RestoreColor is checked before any blending and hands off to the track's own restore
            // routine.
            if ((clip.PreExtrapolate == ColorClipExtrapolation.RestoreColor && normalizedTime < 0)
                || (clip.PostExtrapolate == ColorClipExtrapolation.RestoreColor && normalizedTime > 1))
            {
                RestoreDefaultColors(track);
                return;
            }

            TransitionColor(track, clip, normalizedTime);
        }

        private void TransitionColor(ColorTrack track, ColorClip clip, float normalizedTime)
        {
            // Inclusive range. Example: at 0.25 from white to (1,1,1,0) the alpha is 0.75.
            if (normalizedTime >= 0f && normalizedTime <= 1f)
            {
                var destinationColor = Color.Lerp(clip.StartColor, clip.EndColor, normalizedTime);
                SetColorMaterials(track, clip.Multiply, destinationColor);
                return;
            }

            // Keep holds the nearer endpoint color. Any other mode outside the range leaves the
            // materials untouched.
            if (normalizedTime < 0f && clip.PreExtrapolate == ColorClipExtrapolation.Keep)
            {
                SetColorMaterials(track, clip.Multiply, clip.StartColor);
            }
            else if (normalizedTime > 1f && clip.PostExtrapolate == ColorClipExtrapolation.Keep)
            {
                SetColorMaterials(track, clip.Multiply, clip.EndColor);
            }
        }

        private void SetColorMaterials(ColorTrack track, bool multiply, Color color)
        {
            var target = track.Target;
            // Without an argument, GetComponentsInChildren skips inactive children, whereas
            // ColorTrack.RestoreDefaultColors includes them.
            var renderers = track.AffectChildren ? target.GetComponentsInChildren<XRRenderer>() : target.GetComponents<XRRenderer>();
            foreach (var renderer in renderers)
            {
                // Materials and XrMaterials are read in parallel by the same index j.
                for (var j = 0; j < renderer.Materials.Length; j++)
                {
                    var material = renderer.Materials[j];
                    var materialColor = color;
                    if (multiply)
                    {
                        // Multiplies per channel: color (1,1,1,0.5) times base (1,0,0,1) gives
                        // (1,0,0,0.5).
                        materialColor *= renderer.XrMaterials[j].Color;
                    }

                    SetColor(material, renderer.UseXRay, materialColor);
                }
            }
        }
        
        private void RestoreDefaultColors(ColorTrack track)
        {
            track.RestoreDefaultColors();
        }

        private void SetColor(Material mat, bool xRay, Color color)
        {
            mat.SetBaseColor(color);
            // The base color is read back after writing. X-ray renderers, or an alpha below 1 (for
            // example 0.5), get Transparent; the rest get Opaque.
            mat.SetAlphaMode(xRay || mat.GetBaseColor().a < 1f ? SurfaceType.Transparent : SurfaceType.Opaque);
        }
    }
}
