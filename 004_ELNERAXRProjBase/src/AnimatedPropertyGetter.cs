/*
 * Reads the current value of an animated property, returned as an object.
 */
namespace ELNERA.XRProjBase
{
    public delegate object AnimatedPropertyGetter();
}
