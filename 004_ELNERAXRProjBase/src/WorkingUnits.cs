/*
 * Length units: M (the default), CM, MM and INCHES.
 */
namespace ELNERA.XRProjBase
{
    public enum WorkingUnits
    {
        M,
        CM,
        MM,
        INCHES,
    }
}
