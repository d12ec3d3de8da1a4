/*
 * Four number data modes: Last (the default), Average, Minimum, Maximum.
 */
namespace ELNERA.XRProjBase
{
    public enum NumberDataMode
    {
        Last,
        Average,
        Minimum,
        Maximum,
    }
}
