/*
 * Adds the gizmo and the custom selection components to each spline that is processed.
 */
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    public class XRSplineEditorProcessor : EditorObjectProcessor<XRSpline>
    {
        protected override void Internal_Process(XRSpline spline)
        {
            spline.AddComponent<XRSplineEditorGizmo>();
            spline.AddComponent<SplineCustomSelection>();
        }
    }
}
