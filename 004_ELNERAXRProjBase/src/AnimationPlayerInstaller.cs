using UnityEngine;
using Zenject;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Binds what plays animations in a scene: the processor service that evaluates tracks and
    /// clips, the scene's animation player, and the pool of popups and gizmos the clips show.
    /// </summary>
    public class AnimationPlayerInstaller : MonoInstaller
    {
        [SerializeField]
        private AnimationPlayer _player;

        [SerializeField]
        private XRPoolService _pool;

        public override void InstallBindings()
        {
            Container.Bind<IAnimationProcessorService>().To<AnimationProcessorService>().AsSingle();
            Container.Bind(typeof(IAnimationPlayer), typeof(AnimationPlayer)).FromInstance(_player);
            Container.Bind<IXRPoolService>().FromInstance(_pool);
        }
    }
}
