/*
 * Editor-context processor for XR models whose processing step leaves the model unchanged.
 */
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    public class XRModelEditorProcessor : ObjectProcessor<XRModel>
    {
        public override XRSceneContext Context => XRSceneContext.Editor;

        protected override void Internal_Process(XRModel component)
        {
        }
    }
}
