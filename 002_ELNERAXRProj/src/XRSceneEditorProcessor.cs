/*
 * Gives DontDeleteSelf only to a scene whose transform has no parent, so scenes nested under
 * another object do not receive it.
 */
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    public class XRSceneEditorProcessor : ObjectProcessor<XRScene>
    {
        public override XRSceneContext Context => XRSceneContext.Editor;

        protected override void Internal_Process(XRScene scene)
        {
            if (scene.transform.parent == null)
                scene.AddComponent<DontDeleteSelf>();
        }
    }
}
