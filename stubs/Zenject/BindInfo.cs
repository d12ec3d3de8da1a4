// Stand-in for Zenject's binding record: contracts, concrete type, id, scope, source (From…),
// arguments and laziness of one Bind statement; the container resolves through it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenject
{
    internal enum ScopeTypes { Unset, Single }

    internal enum BindSource
    {
        New, Instance, Method, NewComponentOnNewGameObject, ComponentInNewPrefab,
        ComponentInHierarchy, ComponentsInHierarchy, Resources
    }

    internal partial class BindInfo
    {
        public readonly List<Type> ContractTypes = new List<Type>();
        public Type ConcreteType;
        public object Identifier;
        public ScopeTypes Scope;
        public BindSource Source = BindSource.New;
        public object Instance;
        public Func<InjectContext, object> Method;
        public UnityEngine.Object Prefab;
        public string ResourcePath;
        public Transform UnderTransform;
        public string TransformGroup;
        public object[] Arguments = new object[0];
        public bool NonLazy;

        // The instances of an AsSingle binding that is not shared by concrete type.
        internal List<object> Cache;
        internal bool Resolving;
    }
}
