/*
 * Adds FreezeParenting to every Transform that the external animator's infos target, so their
 * parent changes are refused.
 */
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
    public class ExternalAnimatorEditorProcessor : EditorObjectProcessor<ExternalAnimator>
    {
        protected override void Internal_Process(ExternalAnimator component)
        {
            var infos = component.GetAllInfos();

            foreach (var info in infos)
            {
                foreach (var target in info.Targets)
                {
                    // The TryGetComponent check stops a transform targeted by several infos from
                    // getting a second FreezeParenting. Non-Transform targets are skipped.
                    if (target.Target is Transform t && !t.TryGetComponent(out FreezeParenting _))
                        t.AddComponent<FreezeParenting>();
                }
            }
        }
    }
}
