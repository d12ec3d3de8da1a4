/*
 * Writes a LayerClip's flags into an XRLayerManager layer chosen by the track. ShouldEvaluate
 * extends evaluation past either end of the clip unless that side is NoEvaluate. Internal_Evaluate
 * applies the clip's Flags. When an out-of-range side is set to Reset, it instead applies the
 * default the track returns for "Layer_" plus the LayerId.
 */
namespace ELNERA.XRProjBase
{
    [AnimationProcessorFor(typeof(LayerClip))]
    public class LayerClipProcessor : ClipProcessor<LayerTrack, LayerClip, XRLayerManager>
    {
        protected override bool ShouldEvaluate(LayerClip clip, PlayerState state, ref float normalizedTime)
        {
            // Outside what the base check accepts, a time after the end or before the start is
            // still evaluated unless that side is NoEvaluate.
            if (!base.ShouldEvaluate(clip, state, ref normalizedTime))
            {
                if (normalizedTime > 1 && clip.PostExtrapolate != LayerClipExtrapolation.NoEvaluate)
                {
                    return true;
                }

                if (normalizedTime < 0 && clip.PreExtrapolate != LayerClipExtrapolation.NoEvaluate)
                {
                    return true;
                }

                return false;
            }

            return true;
        }

        protected override void Internal_Evaluate(LayerTrack track, LayerClip clip, float normalizedTime, PlayerState state)
        {
            var manager = track.Target;
            var flags = clip.Flags;

            // Example: with LayerId 3, Reset asks the track for the default stored under
            // "Layer_3".
            if ((normalizedTime < 0 && clip.PreExtrapolate == LayerClipExtrapolation.Reset)
                || (normalizedTime > 1 && clip.PostExtrapolate == LayerClipExtrapolation.Reset))
            {
                flags = track.GetDefault<XRLayerFlag>($"Layer_{track.LayerId}");
            }
            // Outside the clip, modes other than Reset keep writing the clip's own Flags.
            manager.SetFlags(track.LayerId, flags);
        }
    }
}
