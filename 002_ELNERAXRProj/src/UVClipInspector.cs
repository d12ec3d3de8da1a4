/*
 * Inspector for a UVClip. After the shared loopable clip fields it adds numeric start and end
 * values for U and for V.
 */
using ELNERA.XRProjBase;

namespace ELNERA.XRProj {

    [InspectorFor(typeof(UVClip))]
    public class UVClipInspector : LoopableClipInspector {

        public override System.Type ComponentType { get; } = typeof(UVClip);

        protected override void Internal_Build() {
            base.Internal_Build();

            AddProperty<NumberProperty>("StartU");
            AddProperty<NumberProperty>("EndU");
            AddProperty<NumberProperty>("StartV");
            AddProperty<NumberProperty>("EndV");
        }
    }
}
