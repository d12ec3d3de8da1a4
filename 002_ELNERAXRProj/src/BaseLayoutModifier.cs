/*
 * Base class for layout modifiers that read and replace one kind of custom layout template on a
 * PhysicalXRFileProject. Subclasses supply the name, extension, layout value and template access.
 * This class keeps the inspector used to look up property drawers, and Project must be set before
 * Get or Set run.
 */
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using ELNERA.XRProjBase.Layout;
using UnityEngine;

namespace ELNERA.XRProj
{
	public abstract class BaseLayoutModifier : ILayoutModifier
	{
		private readonly AutoInspector _inspector;
		public LabelProperty NameProperty { get; set; }
		public EnumProperty LayoutProperty { get; set; }
		public PhysicalXRFileProject Project { get; set; }

		protected BaseLayoutModifier(AutoInspector inspector)
		{
			_inspector = inspector;
		}

		/// <summary>
		/// Copies the current template's name into the drawer bound to NameProperty, and does
		/// nothing when no template is set.
		/// </summary>
		public void UpdateName()
		{
			var target = Get();
			if (target == null) return;
			this.GetDrawer<LabelPropertyDrawer>(NameProperty).UpdateText(target.Name);
		}

		public abstract string LayoutName { get; }
		public abstract string LayoutExtension { get; }
		public abstract ILayoutTemplateFile BuildFile(byte[] bytes);
		public abstract ILayoutTemplateFile Get();
		public abstract void Set(ILayoutTemplateFile file);
		public abstract ProjectLayout Layout { get; }

		#region Layout Related
		private TDrawer GetDrawer<TDrawer>(InspectorProperty property) where TDrawer : InspectorPropertyDrawerBase
		{
			return _inspector.GetDrawer<TDrawer>(property);
		}
		#endregion
	}
}
