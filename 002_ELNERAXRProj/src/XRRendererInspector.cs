/*
 * Inspector for a renderer component. It adds a double-sided toggle mapped onto the cull mode and
 * a MatCap mode field shown only when PBR is off. For a single target it also adds one
 * sub-inspector per material, each handed the renderer through a post-init callback. The added
 * sub-inspectors are tracked so Dispose can remove every one of them.
 */
using System;
using System.Collections.Generic;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using UnityEngine;
using UnityEngine.Rendering;

namespace ELNERA.XRProj
{
	[InspectorFor(typeof(XRRenderer))]
	public class XRRendererInspector : AutoInspector<XRRenderer>
	{
		/// <summary>
		/// Holds the sub-inspectors added by PopulateMaterials so ClearMaterialList can remove
		/// them.
		/// </summary>
		private readonly List<SubInspectorProperty> _subInspectors = new();

		protected override void Internal_Build()
		{
			this.AddProperty<GenericProperty<bool>>("DoubleSided", GetDouble, SetDouble);
			this.AddProperty<EnumProperty>(nameof(XRRenderer.MatCapMode), false, NotPBR);
		}

		private bool NotPBR(object instance)
		{
			return !Cast(instance).UsePBR;
		}

		public override void Init(object component)
		{
			base.Init(component);
			// Material sub-inspectors are built only for a single selection.
			if (!HasMultipleTargets)
				PopulateMaterials(FirstTarget.XrMaterials);
		}

		public override void Dispose()
		{
			base.Dispose();
			ClearMaterialList();
		}

		private void PopulateMaterials(IReadOnlyList<XRMaterial> materials)
		{
			foreach (var material in materials)
			{
				// Strips the suffix Unity appends to instantiated materials, so "Skin(Clone)" is
				// shown as "Skin".
				string name = material.MaterialName.Replace("(Clone)", "");
				var prop = AddSubInspector(_ => material, name);
				prop.PostInitCallback = (inspector) =>
				{
					var materialInspector = (XRMaterialInspector)inspector;
					materialInspector.SetRenderer(FirstTarget);
				};
				// The material name is shown as it is rather than passed through localisation.
				prop.UseLocalization = false;
				RebindSubInspector(prop);
				_subInspectors.Add(prop);
			}
		}

		private void ClearMaterialList()
		{
			foreach (var prop in _subInspectors)
			{
				RemoveSubInspector(prop);
			}

			_subInspectors.Clear();
		}

		#region Double Sided
		private object GetDouble(object instance)
		{
			// Only CullMode.Off counts as double sided, so Front culling reads as false.
			return Cast(instance).Cull == CullMode.Off;
		}

		private void SetDouble(object instance, object value)
		{
			bool toggle = (bool)value;
			// Turning the toggle off always sets Back culling, so an earlier Front setting is not
			// restored.
			Cast(instance).Cull = toggle ? CullMode.Off : CullMode.Back;
		}
		#endregion
	}
}
