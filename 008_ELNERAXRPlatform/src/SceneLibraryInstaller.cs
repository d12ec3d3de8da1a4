/*
 * Binds the project repository and its service as singletons in Zenject, and exposes the library
 * assigned in the scene.
 */
using UnityEngine;
using Zenject;

namespace ELNERA.XRPlatform
{
    public class SceneLibraryInstaller : MonoInstaller
    {
        [SerializeField]
        private XRProjectLibrary _library;
        public override void InstallBindings()
        {
            Container.Bind<IXRProjectRepository>().To<AzureProjectRepository>().AsSingle();
            Container.Bind<IXRProjectRepositoryService>().To<XRProjectRepositoryService>().AsSingle();
            // The library is bound under its runtime type and all its interfaces, so a subclass
            // set in the inspector is resolvable by its concrete type.
            Container.BindInterfacesAndSelfTo(_library.GetType()).FromInstance(_library);
        }
    }
}
