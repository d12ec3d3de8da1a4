/*
 * Three extrapolation modes for a layer clip: NoEvaluate, Keep, Reset.
 */
namespace ELNERA.XRProjBase
{
    public enum LayerClipExtrapolation
    {
        NoEvaluate,
        Keep,
        Reset,
    }
}
