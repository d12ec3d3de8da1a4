// Stand-in for Zenject's DiContainer: holds the bindings, resolves contracts (looking in parent
// containers too), injects [Inject] members and creates objects, components and prefab copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Zenject
{
    public partial class DiContainer : IInstantiator
    {
        private readonly Dictionary<Type, List<BindInfo>> _bindings = new Dictionary<Type, List<BindInfo>>();
        private readonly List<BindInfo> _allBindings = new List<BindInfo>();
        private readonly Dictionary<Type, object> _singletons = new Dictionary<Type, object>();
        private readonly List<object> _injectQueue = new List<object>();
        private readonly HashSet<object> _queued = new HashSet<object>(ReferenceEqualityComparer.Instance);

        public DiContainer() { }

        public DiContainer(DiContainer parentContainer) { ParentContainer = parentContainer; }

        public DiContainer ParentContainer { get; }

        /// <summary>Parent for GameObjects the container creates (the context's transform), if any.</summary>
        public UnityEngine.Transform DefaultParent { get; set; }

        // ---- Binding -------------------------------------------------------------------------------

        private ConcreteIdBinder<T> StartBinding<T>(IEnumerable<Type> contracts, Type concrete = null)
        {
            var info = new BindInfo { ConcreteType = concrete };
            foreach (var contract in contracts.Distinct())
            {
                info.ContractTypes.Add(contract);
                if (!_bindings.TryGetValue(contract, out var list)) _bindings[contract] = list = new List<BindInfo>();
                list.Add(info);
            }
            _allBindings.Add(info);
            return new ConcreteIdBinder<T>(this, info);
        }

        public ConcreteIdBinder<TContract> Bind<TContract>() { return StartBinding<TContract>(new[] { typeof(TContract) }); }

        public ConcreteIdBinder<object> Bind(params Type[] contractTypes) { return StartBinding<object>(contractTypes); }

        private static IEnumerable<Type> InterfacesOf(Type type) { return type.GetInterfaces(); }

        public ConcreteIdBinder<T> BindInterfacesTo<T>() { return StartBinding<T>(InterfacesOf(typeof(T)), typeof(T)); }

        public ConcreteIdBinder<T> BindInterfacesAndSelfTo<T>()
        {
            return StartBinding<T>(InterfacesOf(typeof(T)).Prepend(typeof(T)), typeof(T));
        }

        public ConcreteIdBinder<object> BindInterfacesAndSelfTo(Type type)
        {
            return StartBinding<object>(InterfacesOf(type).Prepend(type), type);
        }

        public ConcreteIdBinder<T> BindInstance<T>(T instance) { return Bind<T>().FromInstance(instance); }

        /// <summary>Binds each instance to its own concrete type.</summary>
        public void BindInstances(params object[] instances)
        {
            foreach (var instance in instances) Bind(instance.GetType()).FromInstance(instance);
        }

        // ---- Starting ------------------------------------------------------------------------------

        /// <summary>Queues an object to be injected before it is first handed out, or at ResolveRoots.</summary>
        public void QueueForInject(object instance)
        {
            if (instance == null || instance is DiContainer || !_queued.Add(instance)) return;
            _injectQueue.Add(instance);
        }

        /// <summary>
        /// Injects the queued objects and creates the NonLazy bindings, as the context does once all
        /// installers have run.
        /// </summary>
        public void ResolveRoots()
        {
            FlushInjectQueue();
            foreach (var info in _allBindings.Where(b => b.NonLazy).ToList())
                foreach (var contract in info.ContractTypes.Take(1))
                    GetInstances(info, new InjectContext(this, contract, info.Identifier)).ToList();
            FlushInjectQueue();
        }

        private void FlushInjectQueue()
        {
            while (_injectQueue.Count > 0)
            {
                var next = _injectQueue[0];
                _injectQueue.RemoveAt(0);
                if (_queued.Remove(next)) Inject(next);
            }
        }

        private void InjectIfQueued(object instance)
        {
            for (var c = this; c != null; c = c.ParentContainer)
            {
                if (instance != null && c._queued.Remove(instance))
                {
                    c._injectQueue.Remove(instance);
                    c.Inject(instance);
                }
            }
        }

        // ---- Resolving -----------------------------------------------------------------------------

        private IEnumerable<BindInfo> FindBindings(Type contract, object id)
        {
            return _bindings.TryGetValue(contract, out var list)
                ? list.Where(b => Equals(b.Identifier, id))
                : Enumerable.Empty<BindInfo>();
        }

        public TContract Resolve<TContract>() { return (TContract)Resolve(typeof(TContract)); }
        public object Resolve(Type contractType) { return Resolve(new InjectContext(this, contractType)); }

        /// <summary>Every instance bound to the context's contract, in this container and its parents.</summary>
        public IEnumerable<object> ResolveAll(InjectContext context)
        {
            var result = new List<object>();
            for (var c = this; c != null; c = c.ParentContainer)
                foreach (var info in c.FindBindings(context.MemberType, context.Identifier).ToList())
                    result.AddRange(c.GetInstances(info, context));
            return result;
        }

        /// <summary>Only this container's own bindings: what its context starts, ticks and disposes.</summary>
        internal List<T> ResolveAllLocal<T>()
        {
            var context = new InjectContext(this, typeof(T));
            return FindBindings(typeof(T), null).ToList().SelectMany(info => GetInstances(info, context)).Cast<T>().ToList();
        }

        public object Resolve(InjectContext context)
        {
            if (TryResolve(context, out var value)) return value;
            var type = context.MemberType;
            if (context.Optional) return type.IsValueType ? Activator.CreateInstance(type) : null;
            throw new ZenjectException($"Unable to resolve '{type.Name}'{IdText(context)}" +
                                       (context.ObjectInstance != null ? $" while injecting '{context.ObjectInstance.GetType().Name}'." : "."));
        }

        private bool TryResolve(InjectContext context, out object value)
        {
            var type = context.MemberType;
            value = null;
            for (var c = this; c != null; c = c.ParentContainer)
            {
                var matches = c.FindBindings(type, context.Identifier).ToList();
                if (matches.Count == 0) continue;
                var instances = matches.SelectMany(info => c.GetInstances(info, context)).ToList();
                if (instances.Count > 1)
                    throw new ZenjectException($"Found multiple matches when only one was expected for type '{type.Name}'{IdText(context)}.");
                if (instances.Count == 0) return false;
                value = instances[0];
                return true;
            }

            if (type == typeof(DiContainer) || type == typeof(IInstantiator))
            {
                value = this;
                return true;
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(LazyInject<>))
            {
                var inner = new InjectContext(this, type.GetGenericArguments()[0], context.Identifier, context.Optional);
                value = Activator.CreateInstance(type, this, inner);
                return true;
            }

            var elementType = CollectionElementType(type);
            if (elementType == null) return false;
            var all = ResolveAll(new InjectContext(this, elementType, context.Identifier, context.Optional)).ToList();
            if (type.IsArray)
            {
                var array = Array.CreateInstance(elementType, all.Count);
                for (var i = 0; i < all.Count; i++) array.SetValue(all[i], i);
                value = array;
                return true;
            }
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
            foreach (var item in all) list.Add(item);
            value = list;
            return true;
        }

        private static string IdText(InjectContext context)
        {
            return context.Identifier == null ? "" : $" with ID '{context.Identifier}'";
        }

        private static Type CollectionElementType(Type type)
        {
            if (type.IsArray) return type.GetElementType();
            if (!type.IsGenericType) return null;
            var def = type.GetGenericTypeDefinition();
            return def == typeof(List<>) || def == typeof(IList<>) || def == typeof(IEnumerable<>) ||
                   def == typeof(IReadOnlyList<>) || def == typeof(IReadOnlyCollection<>)
                ? type.GetGenericArguments()[0]
                : null;
        }

        /// <summary>The instances a binding gives for one request, made or reused as its scope says.</summary>
        private IEnumerable<object> GetInstances(BindInfo info, InjectContext context)
        {
            IEnumerable<object> result;
            if (info.Source == BindSource.Instance)
                result = new[] { info.Instance };
            else
            {
                var concrete = info.ConcreteType ?? context.MemberType;
                if (info.Scope == ScopeTypes.Single && info.Source == BindSource.New && info.Arguments.Length == 0)
                {
                    // AsSingle shares one instance per concrete type across this container's bindings.
                    if (!_singletons.TryGetValue(concrete, out var single))
                        single = Create(info, concrete, context, made => _singletons[concrete] = made).Single();
                    result = new[] { single };
                }
                else if (info.Scope == ScopeTypes.Single)
                {
                    // The cache is filled as soon as an object exists, before its members are
                    // injected, so objects that inject each other through fields or methods resolve.
                    if (info.Cache != null && info.Cache.Count == 0 && info.Resolving)
                        throw new ZenjectException($"Circular dependency found while creating '{concrete.Name}'.");
                    if (info.Cache == null)
                    {
                        var made = new List<object>();
                        info.Cache = made;
                        try { Create(info, concrete, context, made.Add).ToList(); }
                        catch { info.Cache = null; throw; }
                    }
                    result = info.Cache;
                }
                else
                    result = Create(info, concrete, context, null).ToList();
            }

            var list = result.ToList();
            foreach (var instance in list) InjectIfQueued(instance);
            return list;
        }

        private IEnumerable<object> Create(BindInfo info, Type concrete, InjectContext context, Action<object> onCreated)
        {
            if (info.Resolving)
                throw new ZenjectException($"Circular dependency found while creating '{concrete.Name}'.");
            info.Resolving = true;
            try
            {
                switch (info.Source)
                {
                    case BindSource.Method:
                        return Created(onCreated, info.Method(context));
                    case BindSource.NewComponentOnNewGameObject:
                        return new object[] { InstantiateComponentOnNewGameObject(concrete, concrete.Name, ParentFor(info), info.Arguments, onCreated) };
                    case BindSource.ComponentInNewPrefab:
                        return new object[] { InstantiatePrefabForComponent(concrete, info.Prefab, ParentFor(info), info.Arguments, onCreated) };
                    case BindSource.ComponentInHierarchy:
                        return Created(onCreated, FindInHierarchy(concrete).FirstOrDefault() ?? throw new ZenjectException($"Could not find a component of type '{concrete.Name}' in the hierarchy."));
                    case BindSource.ComponentsInHierarchy:
                        return FindInHierarchy(concrete).Select(found => Created(onCreated, found)[0]).ToList();
                    case BindSource.Resources:
                        return Created(onCreated, UnityEngine.Resources.Load(info.ResourcePath, concrete) ?? throw new ZenjectException($"Could not find resource '{info.ResourcePath}' of type '{concrete.Name}'."));
                    default:
                        return new[] { Instantiate(concrete, info.Arguments, onCreated) };
                }
            }
            finally
            {
                info.Resolving = false;
            }
        }

        private static object[] Created(Action<object> onCreated, object instance)
        {
            onCreated?.Invoke(instance);
            return new[] { instance };
        }

        private UnityEngine.Transform ParentFor(BindInfo info)
        {
            if (info.UnderTransform != null) return info.UnderTransform;
            if (info.TransformGroup == null) return DefaultParent;
            var group = DefaultParent != null ? DefaultParent.Find(info.TransformGroup) : UnityEngine.GameObject.Find(info.TransformGroup)?.transform;
            if (group == null)
            {
                group = new UnityEngine.GameObject(info.TransformGroup).transform;
                group.SetParent(DefaultParent, false);
            }
            return group;
        }

        /// <summary>Components of the type on the scene's objects, inactive ones included.</summary>
        private IEnumerable<object> FindInHierarchy(Type type)
        {
            // Every loaded object of any scene is searched here, where Zenject's
            // FromComponentInHierarchy looks only within the hierarchy of the current context,
            // such as the scene of a SceneContext.
            return UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.Component), true)
                .Where(type.IsInstanceOfType);
        }
    }
}
