/*
 * Inspector for SkyboxData with a mode selector and a color or image field, each shown only while
 * the mode is SingleColor or Image. Every setter writes the value onto the SkyboxData and then
 * asks the project manager to update the sky, so the scene follows each edit at once.
 */
using ELNERA.XRProjBase;
using ELNERA.XRSerializer;
using UnityEngine;
using Zenject;

namespace ELNERA.XRProj
{
	[InspectorFor(typeof(SkyboxData))]
	public class SkyboxDataInspector : AutoInspector<SkyboxData>
	{
		[Inject]
		private EditorProjectManager _projManager;
		
		protected override void Internal_Build()
		{
			// PropertyType tells the enum drawer to offer SkyboxMode values.
			AddProperty<EnumProperty>("SkyMode", GetMode, SetMode).PropertyType = typeof(SkyboxMode);
			AddProperty<ColorProperty>("Color", GetColor, SetColor, condition: IsColor);
			AddProperty<ComponentProperty<ImageMediaObject>>("Image", GetImage, SetImage, condition: IsImage);
		}

		private object GetColor(object instance) => Cast(instance).Color;
		private void SetColor(object instance, object color)
		{
			Cast(instance).Color = (Color)color;
			UpdateSky();
		}

		private object GetImage(object instance) => Cast(instance).Image;
		private void SetImage(object instance, object image)
		{
			Cast(instance).Image = (ImageMediaObject)image;
			UpdateSky();
		}

		private object GetMode(object instance) => Cast(instance).Mode;
		private void SetMode(object instance, object mode)
		{
			Cast(instance).Mode = (SkyboxMode)mode;
			UpdateSky();
		}

		private void UpdateSky() => _projManager.UpdateSky();

		private bool IsColor(object instance) => Cast(instance).Mode == SkyboxMode.SingleColor;
		private bool IsImage(object instance) => Cast(instance).Mode == SkyboxMode.Image;
	}
}
