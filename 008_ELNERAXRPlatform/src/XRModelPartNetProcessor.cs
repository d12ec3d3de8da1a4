/*
 * Runs only in the multi-user scene context. For model parts flagged interactable, it passes their
 * game object to NetProcessorUtils.MakeObjectInteractable; other parts are left untouched.
 */
using UnityEngine;

using ELNERA.XRProjBase;

namespace ELNERA.XRPlatform
{
    public class XRModelPartNetProcessor : ObjectProcessor<XRModelPart>
    {
        public override XRSceneContext Context => XRSceneContext.MultiUser;

        protected override void Internal_Process(XRModelPart part)
        {
            if (part.IsInteractable)
            {
                NetProcessorUtils.MakeObjectInteractable(part.gameObject);
            }
        }
    }
}
