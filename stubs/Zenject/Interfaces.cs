// Stand-in for Zenject's lifecycle and instantiation interfaces: the context calls Initialize once
// after injection, Tick/LateTick every frame; IInstantiator creates objects with injection.
using System;
using UnityEngine;

namespace Zenject
{
    public interface IInitializable { void Initialize(); }
    public interface ITickable { void Tick(); }
    public interface ILateTickable { void LateTick(); }

    public interface IInstantiator
    {
        T Instantiate<T>(params object[] extraArgs);
        object Instantiate(Type concreteType, params object[] extraArgs);
        T InstantiatePrefabForComponent<T>(UnityEngine.Object prefab, Transform parentTransform = null);
        Component InstantiateComponent(Type componentType, GameObject gameObject, params object[] extraArgs);
    }
}
