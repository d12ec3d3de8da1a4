/*
 * Shows a live image object's field of view as a slider limited to 15 through 60. After base
 * initialisation, the object's texture is placed into a serialized RawImage.
 */
using ELNERA.XRProjBase;
using Zenject;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRProj
{
	[InspectorFor(typeof(LiveImageObject))]
	public class LiveImageInspector : AutoInspector<LiveImageObject>
	{
		[SerializeField] private RawImage _image;

		protected override void Internal_Build()
		{
			AddProperty<FloatSliderProperty>(nameof(LiveImageObject.FieldOfView), false).SetLimits(15, 60);
			AddProperty(new ButtonProperty("GoTo", GoTo));
		}

		private void GoTo()
		{
			var trans = FirstTarget.transform;
		}

		public override void Init(object component)
		{
			base.Init(component);
			_image.texture = FirstTarget.Texture;
		}
	}
}
