/*
 * Names three ways a color clip may behave outside its range.
 */
namespace ELNERA.XRProjBase
{
    public enum ColorClipExtrapolation
    {
        NoEvaluate,
        Keep,
        RestoreColor,
    }
}
