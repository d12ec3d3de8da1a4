/*
 * Pool that supplies and reclaims Ruler3D instances for the measure tool.
 */
using ELNERA.BaseUnity;

namespace ELNERA.BaseVR
{
    public class Ruler3DPool : GenericPool<Ruler3D>
    {
    }
}
