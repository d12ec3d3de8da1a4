/*
 * Inspector for a SplineClip. After the shared loopable clip fields it adds the spline reference
 * plus the forward and up axes, each with an invert toggle.
 */
using ELNERA.XRProjBase;

namespace ELNERA.XRProj {

    [InspectorFor(typeof(SplineClip))]
    public class SplineClipInspector : LoopableClipInspector {

        public override System.Type ComponentType => typeof(SplineClip);

        protected override void Internal_Build() {
            base.Internal_Build();

            AddProperty<ComponentProperty<XRSpline>>("Spline");
            AddProperty<EnumProperty>("ForwardAxis");
            AddProperty<GenericProperty<bool>>("InvertForward");
            AddProperty<EnumProperty>("UpAxis");
            AddProperty<GenericProperty<bool>>("InvertUp");
        }
    }
}
