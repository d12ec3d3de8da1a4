/*
 * Writes a value, passed as an object, to an animated property.
 */
namespace ELNERA.XRProjBase
{
    public delegate void AnimatedPropertySetter(object value);
}
