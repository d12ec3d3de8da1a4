using UnityEngine;

using Zenject;

using ELNERA.XRProjBase;
using ELNERA.BaseUnity;
using ELNERA.BaseUnity.Internal;

namespace ELNERA.XRPlatform
{
    /// <summary>
    /// Contains basic services required through every scene. Should be included as a child-object of <see cref="XRApplication"/>.
    /// </summary>
    public class GlobalAppInstaller : MonoInstaller
    {
        [SerializeField]
        private XRApplication _app = default;
        [SerializeField]
        private SkyboxManager _skyManager = default;

        /// <summary>
        /// The coroutine service lives on its own new GameObject as a single shared instance. The
        /// application object is bound both as the scene context resolver and as itself, and the
        /// skybox manager is bound as itself, so both resolve to the serialized scene instances.
        /// </summary>
        public override void InstallBindings()
        {
#region Controller Services
            Container.Bind<ICoroutineService>()
                .To<CoroutineService>()
                .FromNewComponentOnNewGameObject()
                .AsSingle();
#endregion
#region Application
            Container.Bind<IXRSceneContextResolver>()
                .FromInstance(_app);
            Container.BindInstances(_app, _skyManager);
#endregion
        }
    }
}
