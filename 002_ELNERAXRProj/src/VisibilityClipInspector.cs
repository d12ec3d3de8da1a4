/*
 * Inspector for a VisibilityClip. After the base clip fields it adds the Visible toggle and the
 * pre- and post-extrapolation modes.
 */
using ELNERA.XRProjBase;

namespace ELNERA.XRProj {

    [InspectorFor(typeof(VisibilityClip))]
    public class VisibilityClipInspector : BaseClipInspector<VisibilityClip> {

        protected override void Internal_Build() {
            base.Internal_Build();

            this.AddProperty<GenericProperty<bool>>("Visible");

            AddProperty<EnumProperty>("PreExtrapolate");
            AddProperty<EnumProperty>("PostExtrapolate");
        }
    }
}
