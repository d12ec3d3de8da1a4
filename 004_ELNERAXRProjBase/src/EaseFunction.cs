/*
 * Names the curves for easing progress: linear, in, out, in-out.
 */
namespace ELNERA.XRProjBase
{
    public enum EaseFunction
    {
        Linear,
        EaseIn,
        EaseOut,
        EaseInOut,
    }
}
