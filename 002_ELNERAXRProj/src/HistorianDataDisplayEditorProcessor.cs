/*
 * Editor processing for HistorianDataDisplayObject passes the component's transform to
 * DisableChildrenHierarchy and does nothing else.
 */
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    public class HistorianDataDisplayEditorProcessor : EditorObjectProcessor<HistorianDataDisplayObject>
    {
        protected override void Internal_Process(HistorianDataDisplayObject component) => 
            EditorProcessorUtils.DisableChildrenHierarchy(component.transform);
    }
}
