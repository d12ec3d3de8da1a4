/*
 * Inspector for XRScene with a Home hotspot field, an inline Skybox sub-inspector, and two layout
 * sections, each driven by an ILayoutModifier. Each section has a Default or Custom selector, a
 * name label and a Browse button, shown only for the project's active scene. Choosing Custom opens
 * a file dialog, and the picked file is built into a layout, stored on the modifier and recorded
 * in the project template settings. Choosing Default clears the modifier and deletes that setting.
 */
using ELNERA.XRProjBase;
using ELNERA.XRSerializer;
using SFB;
using UnityEngine;
using Zenject;

namespace ELNERA.XRProj
{
	public class XRSceneInspector : AutoInspector<XRScene>
	{
		[Inject]
		private EditorProjectManager _projectManager;

		[Inject]
		private IProjectTemplateSettings _settings;
		
		private SopLayoutModifier _sopLayout;
		private CatalogLayoutModifier _catalogLayout;

		private PhysicalXRFileProject ActiveProject => _projectManager.FileProject;

		public override void Init(object component)
		{
			// The modifiers are created only while the inspector is not yet built, because
			// Internal_Build adds them to the layout. Their project is reassigned on every Init.
			if (!IsBuilt)
			{
				_sopLayout = new SopLayoutModifier(this);
				_catalogLayout = new CatalogLayoutModifier(this);
			}

			_sopLayout.Project = _catalogLayout.Project = ActiveProject;
			
			base.Init(component);

			// Names are refreshed after base.Init so the labels match the current project.
			_sopLayout.UpdateName();
			_catalogLayout.UpdateName();
		}

		protected override void Internal_Build()
		{
			AddProperty<ComponentProperty<Hotspot>>("Home");

			var sub = AddSubInspector("Skybox");
			sub.Inline = true;

			AddLayout(_sopLayout);
			AddLayout(_catalogLayout);
		}
		
		private void AddLayout(ILayoutModifier modifier)
		{
			this.AddSeparator();
			this.AddProperty(new LabelProperty(modifier.LayoutName)
			{
				CustomFontSize = 20
			});
			
			var property = AddProperty<EnumProperty>("Layout", instance =>
			{
				// The mode shown is derived from the modifier: Custom when it holds a layout,
				// otherwise Default.
				return modifier.Get() == null ? LayoutMode.Default : LayoutMode.Custom;
			}, (instance, value) =>
			{
				// Choosing Custom only opens the browser, and the layout changes only if a file is
				// picked.
				if ((LayoutMode) value == LayoutMode.Custom)
				{
					Browse(modifier);
					return;
				}
			
				modifier.Set(null);
				_settings.Delete(modifier.Layout);
			}, condition: IsRootScene);
			property.PropertyType = typeof(LayoutMode);
			modifier.LayoutProperty = property;
			
			var nameLabel = new LabelProperty("Name")
			{
				Color = Color.white,
				Alignment = TMPro.HorizontalAlignmentOptions.Left,
				UseLocalization = false,
				DisplayCondition = (instance) => modifier.Get() != null,
			};
			
			AddProperty(nameLabel);
			
			modifier.NameProperty = nameLabel;
			
			AddProperty(new ButtonProperty("Browse", () =>
			{
				Browse(modifier);
			}), (instance) => modifier.Get() != null && IsRootScene(instance));
			
			AddSeparator();
		}

		private void Browse(ILayoutModifier modifier)
		{
			var paths = StandaloneFileBrowser.OpenFilePanel("Open", "", modifier.LayoutExtension, false);
			// If the dialog is cancelled or returns an empty path, the selector is reset to
			// Default and the stored setting is deleted.
			if (paths.Length == 0 || string.IsNullOrEmpty(paths[0]))
			{
				var drawer = GetDrawer<EnumPropertyDrawer>(modifier.LayoutProperty);
				drawer.SetInputValue(LayoutMode.Default);
				_settings.Delete(modifier.Layout);
				return;
			}

			// The file is read whole as bytes and built into a layout by the modifier. The layout
			// is then stored with its source path, and the name label is updated.
			var layout = modifier.BuildFile(System.IO.File.ReadAllBytes(paths[0]));
			modifier.Set(layout);
			modifier.UpdateName();
			_settings.Set(modifier.Layout, layout, paths[0]);
		}
		
		/// <summary>
		/// Layout controls appear only when the inspected scene is the project manager's active
		/// scene.
		/// </summary>
		private bool IsRootScene(object instance) => Cast(instance) == _projectManager.ActiveScene;
	}
}
