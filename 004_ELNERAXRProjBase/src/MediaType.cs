/*
 * Two media kinds, IMAGE and VIDEO; IMAGE is the default value.
 */
namespace ELNERA.XRProjBase
{
    public enum MediaType
    {
        IMAGE,
        VIDEO,
    }
}
