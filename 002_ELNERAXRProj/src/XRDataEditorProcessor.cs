/*
 * Adds XRDataHierarchyItem to XRData components, skipping timeline nodes that are not themselves
 * timelines.
 */
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    public class XRDataEditorProcessor : ObjectProcessor<XRData>
    {
        public override XRSceneContext Context => XRSceneContext.Editor;

        protected override void Internal_Process(XRData component)
        {
            // The excluded nodes are the ones TimelineNodeEditorProcessor handles with
            // DisableHierarchy instead.
            if (component is not TimelineNode
                || component is IXRTimeline)
                component.AddComponent<XRDataHierarchyItem>();
        }
    }
}
