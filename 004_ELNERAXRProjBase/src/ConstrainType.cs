/*
 * Says whether a constraint acts on position or on rotation.
 */
namespace ELNERA.XRProjBase
{
    public enum ConstrainType
    {
        POSITION,
        ROTATION,
    }
}
