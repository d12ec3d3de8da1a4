/*
 * Binds the analyzer and the pre-extrapolation checker as single instances, the checker under
 * itself and each interface it implements.
 */
using UnityEngine;
using Zenject;

namespace ELNERA.XRProj
{
    public class AnimationAnalyzerInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<AnimationAnalyzer>()
                .AsSingle();

            Container.BindInterfacesAndSelfTo<PreExtrapolationErrorChecker>()
                .AsSingle();
        }
    } 
}
