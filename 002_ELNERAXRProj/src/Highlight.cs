/*
 * Inspector for highlight clips that adds a BlinkTimer number after the base timing fields.
 */
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    [InspectorFor(typeof(HighlightClip))]
    public class Highlight : BaseClipInspector<HighlightClip>
    {
        protected override void Internal_Build()
        {
            base.Internal_Build();
            AddProperty<NumberProperty>(nameof(HighlightClip.BlinkTimer), false);
        }
    }
}
