// Stand-in for Zenject's fluent binding syntax (Bind<T>().To<U>().From…().As…().WithId().WithArguments()
// .NonLazy()): every step edits the same BindInfo, so the steps may come in any order.
using System;
using UnityEngine;

namespace Zenject
{
    public partial class ConcreteIdBinder<TContract>
    {
        protected readonly DiContainer Container;
        internal BindInfo BindInfo { get; }

        internal ConcreteIdBinder(DiContainer container, BindInfo info)
        {
            Container = container;
            BindInfo = info;
        }

        public ConcreteIdBinder<TConcrete> To<TConcrete>() where TConcrete : TContract
        {
            BindInfo.ConcreteType = typeof(TConcrete);
            return new ConcreteIdBinder<TConcrete>(Container, BindInfo);
        }

        public ConcreteIdBinder<TContract> WithId(object identifier) { BindInfo.Identifier = identifier; return this; }

        public ConcreteIdBinder<TContract> FromInstance(TContract instance)
        {
            BindInfo.Source = BindSource.Instance;
            BindInfo.Instance = instance;
            if (BindInfo.ConcreteType == null && instance != null) BindInfo.ConcreteType = instance.GetType();
            // An object under a GameObjectContext is injected by that context's container only.
            var owner = instance is UnityEngine.Component component ? component.GetComponentInParent<GameObjectContext>(true) : null;
            if (owner == null || owner.Container == Container) Container.QueueForInject(instance);
            return this;
        }

        public ConcreteIdBinder<TContract> FromMethod(Func<TContract> method)
        {
            BindInfo.Source = BindSource.Method;
            BindInfo.Method = _ => method();
            return this;
        }

        public ConcreteIdBinder<TContract> FromMethod(Func<InjectContext, TContract> method)
        {
            BindInfo.Source = BindSource.Method;
            BindInfo.Method = ctx => method(ctx);
            return this;
        }

        public ConcreteIdBinder<TContract> FromNewComponentOnNewGameObject() { BindInfo.Source = BindSource.NewComponentOnNewGameObject; return this; }

        public ConcreteIdBinder<TContract> FromComponentInNewPrefab(UnityEngine.Object prefab)
        {
            BindInfo.Source = BindSource.ComponentInNewPrefab;
            BindInfo.Prefab = prefab;
            return this;
        }

        /// <summary>
        /// Zenject's FromComponentInHierarchy and FromComponentsInHierarchy also accept an optional
        /// predicate and an include-inactive flag; these stubs take no arguments and record only
        /// the source.
        /// </summary>
        public ConcreteIdBinder<TContract> FromComponentInHierarchy() { BindInfo.Source = BindSource.ComponentInHierarchy; return this; }
        public ConcreteIdBinder<TContract> FromComponentsInHierarchy() { BindInfo.Source = BindSource.ComponentsInHierarchy; return this; }

        public ConcreteIdBinder<TContract> FromResources(string resourcePath)
        {
            BindInfo.Source = BindSource.Resources;
            BindInfo.ResourcePath = resourcePath;
            return this;
        }

        public ConcreteIdBinder<TContract> UnderTransform(Transform parent) { BindInfo.UnderTransform = parent; return this; }
        public ConcreteIdBinder<TContract> UnderTransformGroup(string group) { BindInfo.TransformGroup = group; return this; }

        public ConcreteIdBinder<TContract> AsSingle() { BindInfo.Scope = ScopeTypes.Single; return this; }

        public ConcreteIdBinder<TContract> WithArguments(params object[] args) { BindInfo.Arguments = args ?? new object[0]; return this; }

        public ConcreteIdBinder<TContract> NonLazy() { BindInfo.NonLazy = true; return this; }
        public ConcreteIdBinder<TContract> Lazy() { BindInfo.NonLazy = false; return this; }
    }
}
