/*
 * Shows an XRAnimation's Exposed toggle and a Description field gated by a check that returns the
 * Exposed flag.
 */
using ELNERA.XRProjBase;

namespace ELNERA.XRProj {

    [InspectorFor(typeof(XRAnimation))]
    public class XRAnimationInspector : AutoInspector<XRAnimation> {
        protected override void Internal_Build() {
            AddProperty<GenericProperty<bool>>("Exposed");

            AddProperty<TextProperty>("Description", false, inst => Cast(inst).Exposed);
        }
    }
}
