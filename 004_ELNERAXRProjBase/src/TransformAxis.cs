/*
 * The three axes X, Y and Z; X is the default.
 */
namespace ELNERA.XRProjBase
{
    public enum TransformAxis
    {
        X,
        Y,
        Z,
    }
}
