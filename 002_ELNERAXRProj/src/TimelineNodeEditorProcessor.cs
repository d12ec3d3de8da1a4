/*
 * Timeline nodes that are themselves timelines get DuplicateItem. Every other timeline node has
 * DisableHierarchy applied to its own transform.
 */
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    public class TimelineNodeEditorProcessor : EditorObjectProcessor<TimelineNode>
    {
        protected override void Internal_Process(TimelineNode component)
        {
            if (component is IXRTimeline)
                component.AddComponent<DuplicateItem>();
            else
                component.transform.DisableHierarchy();
        }
    }
}
