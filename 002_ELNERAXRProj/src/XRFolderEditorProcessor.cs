/*
 * For the editor context, attaches an XRFolderHierarchyItem to each XRFolder it processes.
 */
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    public class XRFolderEditorProcessor : ObjectProcessor<XRFolder>
    {
        public override XRSceneContext Context => XRSceneContext.Editor;

        protected override void Internal_Process(XRFolder folder)
        {
            folder.AddComponent<XRFolderHierarchyItem>();
        }
    }
}
