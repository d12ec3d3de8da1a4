/*
 * Sky modes: SingleColor is the default; Image uses the image when one is set.
 */
namespace ELNERA.XRProjBase
{
    public enum SkyboxMode
    {
        SingleColor,
        Image,
    }
}
