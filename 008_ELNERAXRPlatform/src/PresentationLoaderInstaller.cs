/*
 * Registers the presentation services in the container. The library manager and the object
 * processor service are built as singletons at install time because of NonLazy; the project loader
 * and tasks services are created when first requested. The loader comes from a new prefab instance
 * bound to its own type and all its interfaces, so each of those resolves to that one instance.
 */
using UnityEngine;

using Zenject;
using ELNERA.XRProjBase;

namespace ELNERA.XRPlatform
{
    public class PresentationLoaderInstaller : MonoInstaller
    {
        [SerializeField]
        private PresentationLoader _presentationPrefab = default;
        [SerializeField]
        private LibraryManager _libManagerPrefab = default;

        public override void InstallBindings()
        {
            Container.Bind<LibraryManager>()
                .FromComponentInNewPrefab(_libManagerPrefab)
                .AsSingle()
                .NonLazy();

            Container.Bind<IObjectProcessorService>()
                .To<ObjectsProcessorService>()
                .AsSingle()
                .NonLazy();

            Container.Bind<IXRProjectLoaderService>()
                .To<XRProjectLoaderService>()
                .AsSingle();

            Container.Bind<IPresentationTasksService>()
                .To<PresentationTasksService>()
                .AsSingle();

            Container.BindInterfacesAndSelfTo<PresentationLoader>()
                .FromComponentInNewPrefab(_presentationPrefab)
                .AsSingle();
        }
    }
}
