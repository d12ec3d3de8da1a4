/*
 * Four spin arrow modes: One (the default), Half, Two and Three.
 */
namespace ELNERA.XRProjBase
{
    public enum SpinArrowMode
    {
        One,
        Half,
        Two,
        Three,
    }
}
