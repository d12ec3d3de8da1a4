/*
 * Shows a layer clip's timing through the base clip inspector, its pre and post extrapolation
 * modes, and four check boxes. Each check box reads and writes one XRLayerFlag bit of the clip's
 * Flags through the shared HasFlag and SetFlag helpers. Writing one box leaves the other bits as
 * they were.
 */
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
	[InspectorFor(typeof(LayerClip))]
    public class LayerClipInspector : BaseClipInspector<LayerClip>
    {
        protected override void Internal_Build()
        {
            base.Internal_Build();

            AddProperty<EnumProperty>(nameof(LayerClip.PreExtrapolate), false);
            AddProperty<EnumProperty>(nameof(LayerClip.PostExtrapolate), false);
            // Hide and XRay are labelled with their flag names, while the "Cut" and
            // "Identification" labels map to CutPlane and Identify.
            AddProperty<GenericProperty<bool>>(nameof(XRLayerFlag.Hide), GetHide, SetHide, false);
            AddProperty<GenericProperty<bool>>(nameof(XRLayerFlag.XRay), GetXRay, SetXRay, false);
            AddProperty<GenericProperty<bool>>("Cut", GetCut, SetCut, false);
            AddProperty<GenericProperty<bool>>("Identification", GetIdentification, SetIdentification, false);
        }

        private void SetIdentification(object instance, object value) => SetFlag(instance, value, XRLayerFlag.Identify);

        private object GetIdentification(object instance) => HasFlag(instance, XRLayerFlag.Identify);

        private void SetCut(object instance, object value) => SetFlag(instance, value, XRLayerFlag.CutPlane);

        private object GetCut(object instance) => HasFlag(instance, XRLayerFlag.CutPlane);

        private void SetXRay(object instance, object value) => SetFlag(instance, value, XRLayerFlag.XRay);

        private object GetXRay(object instance) => HasFlag(instance, XRLayerFlag.XRay);

        private void SetHide(object instance, object value) => SetFlag(instance, value, XRLayerFlag.Hide);

        private object GetHide(object instance) => HasFlag(instance, XRLayerFlag.Hide);

        private bool HasFlag(object instance, XRLayerFlag flag) => Cast(instance).Flags.HasFlag(flag);

        /// <summary>
        /// True ORs the bit in and false clears it with AND NOT; other bits stay as they were.
        /// Example: Flags Hide|XRay with XRay set false leaves Hide.
        /// </summary>
        private void SetFlag(object instance, object value, XRLayerFlag flag)
        {
            if ((bool)value)
                Cast(instance).Flags |= flag;
            else
                Cast(instance).Flags &= ~flag;
        }
    }
}
