/*
 * For the editor context, attaches an XRLocatorHierarchyItem to each XRLocator it processes.
 */
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    public class XRLocatorEditorProcessor : ObjectProcessor<XRLocator>
    {
        public override XRSceneContext Context => XRSceneContext.Editor;

        protected override void Internal_Process(XRLocator component)
        {
            component.AddComponent<XRLocatorHierarchyItem>();
        }
    }
}
