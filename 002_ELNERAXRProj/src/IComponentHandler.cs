using System;
using UnityEngine;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Steps run around adding and removing components of one type from the inspector (and
    /// around their undo).
    /// </summary>
    public interface IComponentHandler
    {
        Type ComponentType { get; }
        void BeforeAdd(Type componentType, Transform target);
        void AfterAdd(Component component);
        void BeforeRemove(Component component);
        void AfterRemove(Type componentType, Transform target);
    }
}
