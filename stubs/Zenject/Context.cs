// Stand-in for Zenject's contexts: a Context runs its installers into a new container, injects the
// objects it owns, creates NonLazy bindings, then calls IInitializable at Start, ITickable and
// ILateTickable every frame, and IDisposable when it is destroyed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenject
{
    public abstract partial class Context : MonoBehaviour
    {
        /// <summary>
        /// Only MonoInstallers run in this stub; Zenject's Context also runs ScriptableObject
        /// installers and installer prefabs.
        /// </summary>
        [SerializeField]
        private List<MonoInstaller> _monoInstallers = new List<MonoInstaller>();

        private List<IInitializable> _initializables = new List<IInitializable>();
        private List<ITickable> _tickables = new List<ITickable>();
        private List<ILateTickable> _lateTickables = new List<ILateTickable>();
        private List<IDisposable> _disposables = new List<IDisposable>();

        public IEnumerable<MonoInstaller> Installers
        {
            get => _monoInstallers;
            set => _monoInstallers = value.ToList();
        }

        public DiContainer Container { get; private set; }

        public bool Initialized => Container != null;

        protected void Install(DiContainer container, IEnumerable<MonoBehaviour> injectables)
        {
            Container = container;
            foreach (var installer in _monoInstallers.Where(i => i != null))
            {
                container.Inject(installer);
                installer.InstallBindings();
            }

            // The objects under a GameObjectContext belong to it: it injects them from its own
            // child container once this one is resolved.
            var owned = injectables.Where(b => OwnerOf(b) == this as GameObjectContext).ToList();
            foreach (var behaviour in owned)
                if (!(behaviour is Context) && !(behaviour is MonoInstaller)) container.QueueForInject(behaviour);
            container.ResolveRoots();
            foreach (var subContext in owned.OfType<GameObjectContext>())
                subContext.Run(container, injectables);

            _initializables = container.ResolveAllLocal<IInitializable>();
            _tickables = container.ResolveAllLocal<ITickable>();
            _lateTickables = container.ResolveAllLocal<ILateTickable>();
            _disposables = container.ResolveAllLocal<IDisposable>();
        }

        private static GameObjectContext OwnerOf(MonoBehaviour behaviour)
        {
            var from = behaviour is GameObjectContext ? behaviour.transform.parent : behaviour.transform;
            return from != null ? from.GetComponentInParent<GameObjectContext>(true) : null;
        }

        protected virtual void Start()
        {
            foreach (var initializable in _initializables) initializable.Initialize();
        }

        /// <summary>
        /// Zenject also calls IFixedTickable.FixedTick each physics step and sorts tickables by
        /// bound execution order; this stub has no FixedUpdate and ticks in resolve order.
        /// </summary>
        protected virtual void Update()
        {
            foreach (var tickable in _tickables.ToList()) tickable.Tick();
        }

        protected virtual void LateUpdate()
        {
            foreach (var tickable in _lateTickables.ToList()) tickable.LateTick();
        }

        protected virtual void OnDestroy()
        {
            foreach (var disposable in Enumerable.Reverse(_disposables))
            {
                try
                {
                    disposable.Dispose();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            _disposables.Clear();
        }
    }
}
