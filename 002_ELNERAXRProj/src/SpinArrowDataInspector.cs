/*
 * Lists the spin arrow settings. Every field but Show is given the ShowArrow check, which returns
 * the instance's Show flag, so those fields follow that toggle.
 */
using ELNERA.XRProjBase;

namespace ELNERA.XRProj {

    [InspectorFor(typeof(SpinArrowData))]
    public class SpinArrowDataInspector : AutoInspector<SpinArrowData> {

        protected override void Internal_Build() {

            AddProperty<GenericProperty<bool>>("Show");
            AddProperty<NumberProperty>("Size", false, ShowArrow);
            AddProperty<ColorProperty>("Color", false, ShowArrow);
            AddProperty<EnumProperty>("ArrowMode", false, ShowArrow);
            AddProperty<GenericProperty<bool>>("Overlay", false, ShowArrow);
            // The offset slider's range is 0 to 359.
            AddProperty<FloatSliderProperty>("RotationOffset", false, ShowArrow).SetLimits(0f, 359f);
            AddProperty<NumberProperty>("PositionOffset", false, ShowArrow);
            AddProperty<GenericProperty<bool>>("MoveWithTarget", false, ShowArrow);
        }

        private bool ShowArrow(object instance) => Cast(instance).Show;
    }
}
