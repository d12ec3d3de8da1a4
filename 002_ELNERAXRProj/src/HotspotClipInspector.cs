/*
 * Inspector for hotspot clips that adds a Spaced toggle after the base timing fields.
 */
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    [InspectorFor(typeof(HotspotClip))]
    public class HotspotClipInspector : BaseClipInspector<HotspotClip>
    {
        protected override void Internal_Build()
        {
            base.Internal_Build();
            AddProperty<GenericProperty<bool>>(nameof(HotspotClip.Spaced), false);
        }
    }
}
