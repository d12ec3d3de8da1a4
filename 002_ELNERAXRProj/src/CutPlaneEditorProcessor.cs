/*
 * For the editor context, ties each cut plane to DontDeleteWithoutRoot for XRScene and applies
 * DisableHierarchy to each of its children.
 */
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    public class CutPlaneEditorProcessor : ObjectProcessor<CutPlane>
    {
        public override XRSceneContext Context => XRSceneContext.Editor;

        protected override void Internal_Process(CutPlane cutPlane)
        {
            DontDeleteWithoutRoot.AddTo<XRScene>(cutPlane.transform);
            EditorProcessorUtils.DisableChildrenHierarchy(cutPlane.transform);
        }
    }
}
