/*
 * Exposes XRMaterial color, alpha, texture, tiling and offset fields. After any property change it
 * asks the stored XRRenderer to reapply the material, so SetRenderer must be called before edits
 * happen.
 */
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
	[InspectorFor(typeof(XRMaterial))]
	public class XRMaterialInspector : AutoInspector<XRMaterial>
	{
		private XRRenderer _render;

		public void SetRenderer(XRRenderer render)
		{
			_render = render;
		}

		protected override void Internal_Build()
		{
			this.AddProperty<ColorProperty>(nameof(Color));
            this.AddProperty<EnumProperty>(nameof(XRMaterial.AlphaMode));
            this.AddProperty<GenericProperty<bool>>(nameof(XRMaterial.AlphaClip));
			// Cutoff is shown only while alpha clipping is on.
			this.AddProperty<FloatSliderProperty>(nameof(XRMaterial.Cutoff), false, instance => Cast(instance).AlphaClip);
			this.AddProperty<ComponentProperty<ImageMediaObject>>(nameof(XRMaterial.TextureOverride));
			this.AddProperty<NumberProperty>(nameof(XRMaterial.UTiling), true);
			this.AddProperty<GenericProperty<bool>>(nameof(XRMaterial.UniformTiling));
			// VTiling is hidden while UniformTiling is set, and this is judged from the first
			// target rather than the instance passed in.
			this.AddProperty<NumberProperty>(nameof(XRMaterial.VTiling), true, instance => !FirstTarget.UniformTiling);
			this.AddProperty<NumberProperty>(nameof(XRMaterial.UOffset), true);
			this.AddProperty<NumberProperty>(nameof(XRMaterial.VOffset), true);
		}

		protected override void OnChangePropertyValue(MemberProperty property)
		{
			base.OnChangePropertyValue(property);
			UpdateMaterial();
		}

		private void UpdateMaterial()
		{
			_render.UpdateXRMaterial(FirstTarget);
		}
	}
}
