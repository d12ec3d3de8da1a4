/*
 * Edits a media plane whose Type selects which fields are visible. The Type enum is always shown.
 * The image reference and its colour appear only for image planes, and the video reference and
 * volume slider only for video planes. Each visibility check compares the plane's current Type
 * with one MediaType value.
 */
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
	[InspectorFor(typeof(MediaPlaneObject))]
	public class MediaPlaneInspector : AutoInspector<MediaPlaneObject>
	{
		protected override void Internal_Build()
		{
			AddProperty<EnumProperty>(nameof(MediaPlaneObject.Type), nameof(MediaPlaneObject.Type), false);
			AddProperty<ComponentProperty<ImageMediaObject>>(nameof(MediaPlaneObject.Image), nameof(MediaPlaneObject.Image), false, IsImage);
			AddProperty<ColorProperty>("Color", nameof(MediaPlaneObject.ImageColor), false, IsImage);
			AddProperty<ComponentProperty<VideoMediaObject>>(nameof(MediaPlaneObject.Video), nameof(MediaPlaneObject.Video), false, IsVideo);
			AddProperty<FloatSliderProperty>(nameof(MediaPlaneObject.Volume), false, IsVideo);
		}

		private bool IsImage(object instance) => CheckType(instance, MediaType.IMAGE);
		private bool IsChromaKey(object instance) => Cast(instance).ChromaKey && IsVideo(instance);
		private bool IsVideo(object instance) => CheckType(instance, MediaType.VIDEO);
		private bool CheckType(object instance, MediaType type) => Cast(instance).Type == type;
	}
}
