using System;
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.XRProj
{
    /// <summary>
    /// A pooled view of one object (a component, a track, a clip) or, for inspectors, of an array
    /// of objects. The pool that made it calls Init when it is handed out and Dispose when it comes
    /// back.
    /// </summary>
    public abstract class ComponentDrawer : MonoBehaviour
    {
        private RectTransform _transform;

        public object Component { get; private set; }

        /// <summary>
        /// The type of object this drawer shows; the pool hands it out for that type and its
        /// subtypes.
        /// </summary>
        public abstract Type ComponentType { get; }

        public ComponentDrawerPool Pool { get; set; }

        public RectTransform Transform =>
            _transform.IsRefNull() ? _transform = GetComponent<RectTransform>() : _transform;

        protected virtual void Awake()
        {
        }

        public virtual void Init(object component)
        {
            Component = component;
        }

        public virtual void Dispose()
        {
            Component = null;
        }
    }

    /// <summary>
    /// Drawer of a single object of type T.
    /// </summary>
    public abstract class ComponentDrawer<T> : ComponentDrawer
    {
        public T Target { get; private set; }

        public override Type ComponentType => typeof(T);

        public override void Init(object component)
        {
            base.Init(component);
            Target = (T) component;
            OnInit(Target);
        }

        public virtual void OnInit(T comp)
        {
        }

        public override void Dispose()
        {
            base.Dispose();
            Target = default;
        }
    }
}
