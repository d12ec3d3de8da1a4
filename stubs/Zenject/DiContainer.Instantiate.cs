// Stand-in for Zenject's DiContainer: injection of [Inject] constructors, fields, properties and
// methods (extra arguments matched by type first), and Instantiate for plain classes, components
// and prefab copies. Copies are made under an inactive holder, so Awake runs after injection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
    public partial class DiContainer
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private sealed class TypeInfo
        {
            public ConstructorInfo Constructor;
            public readonly List<MemberInfo> Members = new List<MemberInfo>();
            public readonly List<MethodInfo> Methods = new List<MethodInfo>();
        }

        private static readonly Dictionary<Type, TypeInfo> TypeInfos = new Dictionary<Type, TypeInfo>();

        private static TypeInfo Analyze(Type type)
        {
            lock (TypeInfos)
            {
                if (TypeInfos.TryGetValue(type, out var info)) return info;
                info = new TypeInfo();
                var constructors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                info.Constructor = constructors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute), true))
                                   ?? constructors.Where(c => c.IsPublic).OrderBy(c => c.GetParameters().Length).FirstOrDefault()
                                   ?? constructors.OrderBy(c => c.GetParameters().Length).FirstOrDefault();

                // Base classes first; a virtual [Inject] method is called once, through its override.
                var chain = new List<Type>();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
                var seenMethods = new HashSet<MethodInfo>();
                foreach (var t in chain)
                {
                    info.Members.AddRange(t.GetFields(Members).Where(f => f.IsDefined(typeof(InjectAttribute), true)));
                    info.Members.AddRange(t.GetProperties(Members).Where(p => p.IsDefined(typeof(InjectAttribute), true)));
                    foreach (var m in t.GetMethods(Members).Where(m => m.IsDefined(typeof(InjectAttribute), true)))
                        if (seenMethods.Add(m.GetBaseDefinition())) info.Methods.Add(m);
                }
                TypeInfos[type] = info;
                return info;
            }
        }

        private object ResolveMember(Type type, ICustomAttributeProvider member, List<object> args, object target, bool optional, object defaultValue)
        {
            var index = args.FindIndex(a => a != null && type.IsInstanceOfType(a));
            if (index >= 0)
            {
                var arg = args[index];
                args.RemoveAt(index);
                return arg;
            }

            var attribute = (InjectAttribute)member.GetCustomAttributes(typeof(InjectAttribute), true).FirstOrDefault();
            var context = new InjectContext(this, type, attribute?.Id, optional || (attribute?.Optional ?? false)) { ObjectInstance = target };
            if (TryResolve(context, out var value)) return value;
            return optional ? defaultValue : Resolve(context);
        }

        private object[] ResolveParameters(ParameterInfo[] parameters, List<object> args, object target)
        {
            return parameters.Select(p => ResolveMember(p.ParameterType, p, args, target, p.HasDefaultValue,
                p.HasDefaultValue ? p.DefaultValue : null)).ToArray();
        }


        public void Inject(object injectable) { Inject(injectable, new object[0]); }

        public void Inject(object injectable, IEnumerable<object> extraArgs)
        {
            if (injectable == null) return;
            _queued.Remove(injectable);
            _injectQueue.Remove(injectable);
            var args = extraArgs.ToList();
            var info = Analyze(injectable.GetType());
            foreach (var member in info.Members)
            {
                if (member is FieldInfo field)
                    field.SetValue(injectable, ResolveMember(field.FieldType, field, args, injectable, false, null));
                else if (member is PropertyInfo property)
                {
                    var value = ResolveMember(property.PropertyType, property, args, injectable, false, null);
                    var setter = property.GetSetMethod(true);
                    if (setter != null) setter.Invoke(injectable, new[] { value });
                    else property.DeclaringType.GetField($"<{property.Name}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(injectable, value);
                }
            }

            // Extra arguments that nothing consumed are dropped silently here, whereas Zenject
            // throws when passed arguments are left unused after injection.
            foreach (var method in info.Methods)
                Invoke(() => method.Invoke(injectable, ResolveParameters(method.GetParameters(), args, injectable)));
        }

        private static object Invoke(Func<object> call)
        {
            try
            {
                return call();
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        public T Instantiate<T>(params object[] extraArgs) { return (T)Instantiate(typeof(T), extraArgs); }

        public object Instantiate(Type concreteType, params object[] extraArgs) { return Instantiate(concreteType, extraArgs, null); }

        private object Instantiate(Type concreteType, object[] extraArgs, Action<object> onCreated)
        {
            if (typeof(Component).IsAssignableFrom(concreteType))
                throw new ZenjectException($"'{concreteType.Name}' is a component: use InstantiateComponent or a prefab.");
            if (concreteType.IsAbstract || concreteType.IsInterface)
                throw new ZenjectException($"Cannot instantiate abstract type '{concreteType.Name}'.");
            var info = Analyze(concreteType);
            var args = (extraArgs ?? new object[0]).ToList();
            object instance;
            if (typeof(ScriptableObject).IsAssignableFrom(concreteType))
                instance = ScriptableObject.CreateInstance(concreteType);
            else if (info.Constructor == null)
                instance = Activator.CreateInstance(concreteType);
            else
                instance = Invoke(() => info.Constructor.Invoke(ResolveParameters(info.Constructor.GetParameters(), args, null)));
            onCreated?.Invoke(instance);
            Inject(instance, args);
            return instance;
        }

        public Component InstantiateComponent(Type componentType, GameObject gameObject, params object[] extraArgs)
        {
            var component = gameObject.AddComponent(componentType);
            Inject(component, extraArgs);
            return component;
        }

        private Component InstantiateComponentOnNewGameObject(Type componentType, string name, Transform parent, object[] extraArgs, Action<object> onCreated)
        {
            var holder = InactiveHolder();
            var gameObject = new GameObject(name);
            gameObject.transform.SetParent(holder, false);
            var component = gameObject.AddComponent(componentType);
            onCreated?.Invoke(component);
            Inject(component, extraArgs);
            Release(gameObject, holder, parent);
            return component;
        }

        public GameObject InstantiatePrefab(UnityEngine.Object prefab, Transform parentTransform = null)
        {
            return InstantiatePrefabCore(prefab, parentTransform, null, new object[0], null).gameObject;
        }

        public T InstantiatePrefabForComponent<T>(UnityEngine.Object prefab, Transform parentTransform = null)
        {
            return (T)(object)InstantiatePrefabForComponent(typeof(T), prefab, parentTransform, new object[0], null);
        }

        private Component InstantiatePrefabForComponent(Type componentType, UnityEngine.Object prefab, Transform parent, object[] extraArgs, Action<object> onCreated)
        {
            return InstantiatePrefabCore(prefab, parent, componentType, extraArgs, onCreated).component;
        }

        /// <summary>
        /// Copies the prefab under an inactive holder, injects every MonoBehaviour in the copy (the
        /// requested component with the extra arguments), then moves it under the parent, which
        /// runs Awake and OnEnable as Unity would.
        /// </summary>
        private (GameObject gameObject, Component component) InstantiatePrefabCore(UnityEngine.Object prefab, Transform parent, Type componentType, object[] extraArgs, Action<object> onCreated)
        {
            var source = prefab as GameObject ?? (prefab as Component)?.gameObject
                         ?? throw new ZenjectException($"Cannot instantiate '{prefab}' as a prefab.");
            var holder = InactiveHolder();
            var copy = (GameObject)UnityEngine.Object.Instantiate(source, holder, false);
            Component component = null;
            if (componentType != null)
            {
                component = copy.GetComponentInChildren(componentType, true)
                            ?? throw new ZenjectException($"Could not find component '{componentType.Name}' on prefab '{source.name}'.");
                onCreated?.Invoke(component);
                Inject(component, extraArgs);
            }
            // What lies under a GameObjectContext is injected by that context's own container.
            foreach (var behaviour in copy.GetComponentsInChildren<MonoBehaviour>(true))
                if (!ReferenceEquals(behaviour, component) && (behaviour is GameObjectContext || behaviour.GetComponentInParent<GameObjectContext>(true) == null)) Inject(behaviour);
            Release(copy, holder, parent);
            return (copy, component);
        }

        private static Transform InactiveHolder()
        {
            var holder = new GameObject("[Zenject holder]");
            holder.SetActive(false);
            return holder.transform;
        }

        private void Release(GameObject gameObject, Transform holder, Transform parent)
        {
            gameObject.transform.SetParent(parent ?? DefaultParent, false);
            UnityEngine.Object.DestroyImmediate(holder.gameObject);
        }
    }
}
