/*
 * Binds a Component member to the inspector, with AllowNullValues defaulting to true. The generic
 * subclass reports TComponent as the property type instead of Component.
 */
using System;
using UnityEngine;

namespace ELNERA.XRProj
{
    public class ComponentProperty : GenericProperty<Component>
    {
        public bool AllowNullValues { get; set; } = true;

        public ComponentProperty(string name, MemberGetter @get, MemberSetter @set) : base(name, @get, @set)
        {
        }
    }

    public class ComponentProperty<TComponent> : ComponentProperty
    {
        /// <summary>
        /// The reported type is taken from the type argument, e.g. ComponentProperty&lt;Camera&gt;
        /// reports Camera.
        /// </summary>
        protected override Type Internal_GetPropertyType()
        {
            return typeof(TComponent);
        }

        public ComponentProperty(string name, MemberGetter @get, MemberSetter @set) : base(name, @get, @set)
        {
        }
    }
}
