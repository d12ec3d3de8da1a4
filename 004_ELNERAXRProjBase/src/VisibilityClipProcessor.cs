/*
 * Applies a visibility clip to its track's object. Inside the clip the object takes the clip's
 * Visible value. Outside it, each side's extrapolation decides whether the object is left alone,
 * given the clip's value, or given its state from before the track ran.
 */
namespace ELNERA.XRProjBase
{
    [AnimationProcessorFor(typeof(VisibilityClip))]
    public class VisibilityClipProcessor : ClipProcessor<VisibilityTrack, VisibilityClip, XRObject>
    {
        /// <summary>
        /// Only NoEvaluate skips the object outside the clip, so at a normalizedTime of -0.5 with
        /// Keep it is still set.
        /// </summary>
        protected override bool ShouldEvaluate(VisibilityClip clip, PlayerState state, ref float normalizedTime)
        {
            if (normalizedTime < 0f)
            {
                return clip.PreExtrapolate != LayerClipExtrapolation.NoEvaluate;
            }

            if (normalizedTime > 1f)
            {
                return clip.PostExtrapolate != LayerClipExtrapolation.NoEvaluate;
            }

            return true;
        }

        protected override void Internal_Evaluate(VisibilityTrack track, VisibilityClip clip, float normalizedTime, PlayerState state)
        {
            // Any mode other than Reset also applies the clip's own value outside the clip.
            var visible = clip.Visible;
            if ((normalizedTime < 0f && clip.PreExtrapolate == LayerClipExtrapolation.Reset)
                || (normalizedTime > 1f && clip.PostExtrapolate == LayerClipExtrapolation.Reset))
            {
                // With Reset, the object's own state from before the track ran is applied.
                visible = track.GetDefault<bool>(nameof(XRObject.IsActive));
            }

            track.Target.IsActive = visible;
        }
    }
}
