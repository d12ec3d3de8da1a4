/*
 * Inspector for color clips: after the base timing fields, it adds pre- and post-extrapolation
 * modes, start and end colors, and a Multiply toggle, all bound by member name.
 */
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
    [InspectorFor(typeof(ColorClip))]
    public class ColorClipInspector : BaseClipInspector<ColorClip>
    {
        protected override void Internal_Build()
        {
            base.Internal_Build();

            AddProperty<EnumProperty>(nameof(ColorClip.PreExtrapolate), false);
            AddProperty<EnumProperty>(nameof(ColorClip.PostExtrapolate), false);
            AddProperty<ColorProperty>(nameof(ColorClip.StartColor), false);
            AddProperty<ColorProperty>(nameof(ColorClip.EndColor), false);
            AddProperty<GenericProperty<bool>>(nameof(ColorClip.Multiply), false);
        }
    }
}
