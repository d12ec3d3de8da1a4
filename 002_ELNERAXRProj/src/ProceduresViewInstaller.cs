/*
 * Binds the procedures view services. The animation player is taken from IProceduresPlayer, the
 * icon service is the serialized instance, and the UI manager is a single component on a new
 * GameObject.
 */
using Zenject;
using UnityEngine;
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    public class ProceduresViewInstaller : MonoInstaller
    {
        [SerializeField] private ProceduresIconService _iconService;
        
        public override void InstallBindings()
        {
            // NonLazy resolves this binding when the container starts, so IProceduresPlayer must
            // already be bound and ready then.
            Container.Bind<IAnimationPlayer>().FromMethod(GetAnimationPlayer).AsSingle().NonLazy();
            Container.Bind<ITypeIconService>().FromInstance(_iconService);
            Container.Bind<ProceduresUIManager>().FromNewComponentOnNewGameObject().AsSingle();
        }

        private IAnimationPlayer GetAnimationPlayer()
        {
            return Container.Resolve<IProceduresPlayer>().AnimationPlayer;
        }
    }
}
