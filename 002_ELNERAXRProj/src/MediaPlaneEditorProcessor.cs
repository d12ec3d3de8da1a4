/*
 * For the editor context, applies DisableHierarchy to each child of a media plane and leaves the
 * plane itself as it is.
 */
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    public class MediaPlaneEditorProcessor : ObjectProcessor<MediaPlaneObject>
    {
        public override XRSceneContext Context => XRSceneContext.Editor;

        protected override void Internal_Process(MediaPlaneObject mediaPlane)
        {
            EditorProcessorUtils.DisableChildrenHierarchy(mediaPlane.transform);
        }
    }
}
