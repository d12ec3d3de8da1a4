/*
 * Contract for how a layer's content is drawn: visibility, X-ray mode, setup and turning a cut
 * plane on and off.
 */
using UnityEngine;

namespace ELNERA.XRProjBase
{
    public abstract class XRLayerRender : MonoBehaviour
    {
        public abstract bool IsVisible { get; set; }
        public abstract bool UseXRay { get; set; }
        public abstract void Init();
        public abstract void EnableCutPlane(CutPlane plane);
        public abstract void DisableCutPlane();
    }
}
