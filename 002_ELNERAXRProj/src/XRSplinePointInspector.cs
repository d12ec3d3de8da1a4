using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
    /// <summary>
    /// One of the many poorly made inspectors ("completely"). no thought was put into how it should look.
    /// We may want to update it if appearing in future, but for the version it is nearly only used for raw access 
    /// </summary>
    [InspectorFor(typeof(XRSplinePoint))]
    public class XRSplinePointInspector : AutoInspector<XRSplinePoint>
    {
        protected override void Internal_Build()
        {
            // These properties are named by string, so a rename of the field won't show up as a
            // build error.
            AddProperty<FloatSliderProperty>("WidthMultiplier");
            AddProperty<FloatSliderProperty>("HandlerDistance");
        }
    }
}
