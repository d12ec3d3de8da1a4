/*
 * Degrees of constraint: free, limited, or locked.
 */
namespace ELNERA.XRProjBase
{
    public enum ConstrainMode
    {
        Free,
        Limited,
        Locked,
    }
}
