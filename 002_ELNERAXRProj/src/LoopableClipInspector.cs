/*
 * Inspector for loopable clips that adds pre- and post-extrapolation modes after the base timing
 * fields. The external animation clip inspector derives from it.
 */
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    [InspectorFor(typeof(LoopableClip))]
    public class LoopableClipInspector : BaseClipInspector<LoopableClip>
    {
        protected override void Internal_Build()
        {
            base.Internal_Build();

            AddProperty<EnumProperty>(nameof(LoopableClip.PreExtrapolate), true);
            AddProperty<EnumProperty>(nameof(LoopableClip.PostExtrapolate), true);
        }
    }
}
