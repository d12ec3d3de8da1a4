/*
 * For the editor, applies DisableHierarchy to a hotspot's pose transform and then makes the
 * hotspot visible.
 */
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    public class HotspotEditorProcessor : ObjectProcessor<Hotspot>
    {
        public override XRSceneContext Context => XRSceneContext.Editor;

        protected override void Internal_Process(Hotspot hotspot)
        {
            hotspot.Pose.Transform.DisableHierarchy();
            hotspot.SetVisible(true);
        }
    }
}
