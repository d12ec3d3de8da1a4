/*
 * Typed base for scene processors. It exposes TComponent as ComponentType, casts each incoming
 * Component before passing it to Internal_Process, and defaults Order to 0.
 */
using System;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    public abstract class ObjectProcessor<TComponent> : IObjectProcessor where TComponent : Component
    {
        public Type ComponentType { get; } = typeof(TComponent);
        public abstract XRSceneContext Context { get; }

        public void Process(Component c)
        {
            Internal_Process((TComponent) c);
        }

        protected abstract void Internal_Process(TComponent component);
        public virtual int Order => 0;
    }
}
