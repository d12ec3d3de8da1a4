/*
 * Loads a UnityXRProject by cloning its scene asset.
 */
using Cysharp.Threading.Tasks;
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    [LoadProject(typeof(UnityXRProject))]
    public class UnityProjectLoader : XRProjectLoader<UnityXRProject>
    {
        protected override UniTask<XRScene> Internal_LoadScene(UnityXRProject project)
        {
            var asset    = project.Scene;
            // IsActive is false on the source while Instantiate copies it, and is set back to true
            // afterwards.
            asset.IsActive = false;
            var instance = Object.Instantiate(asset);
            asset.IsActive = true;

            // Copying the name drops the "(Clone)" suffix that Instantiate adds.
            instance.name = asset.name;

            // The result is already complete, so a finished UniTask is returned.
            return new UniTask<XRScene>(instance);
        }

        public override void Dispose()
        {
        }
    }
}
