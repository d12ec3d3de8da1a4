/*
 * Pool type for SpinArrowGizmo; all its behaviour comes from GenericPool.
 */
using ELNERA.BaseUnity;

namespace ELNERA.XRProjBase
{
    public class SpinArrowPool : GenericPool<SpinArrowGizmo>
    {
        
    }
}
