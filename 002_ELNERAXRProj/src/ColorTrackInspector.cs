/*
 * Inspector for color tracks that exposes only the AffectChildren flag as a boolean field.
 */
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
    [InspectorFor(typeof(ColorTrack))]
    public class ColorTrackInspector : AutoInspector<ColorTrack>
    {
        protected override void Internal_Build()
        {
            AddProperty<GenericProperty<bool>>(nameof(ColorTrack.AffectChildren), false);
        }
    }
}
