/*
 * A GenericPool specialized for Stroke3D, adding no members of its own.
 */
using ELNERA.BaseUnity;

namespace ELNERA.BaseVR
{
    public class Write3DStrokePool : GenericPool<Stroke3D>
    {
    }
}
