/*
 * Describes one animatable value on a component, identified by Id, with delegates to read and
 * write it. One constructor takes custom getter and setter delegates. The other looks up a public
 * property named by id on the component's runtime type, falls back to a field with that name, and
 * wraps the Sirenix member accessors.
 */
using System.Reflection;
using Sirenix.Utilities;
using UnityEngine;
using FieldInfo = System.Reflection.FieldInfo;
using PropertyInfo = System.Reflection.PropertyInfo;

namespace ELNERA.XRProjBase
{
    public struct AnimatedProperty
    {
        public string Id { get; }
        public Component Target { get; }
        private AnimatedPropertyGetter Getter { get; }
        private AnimatedPropertySetter Setter { get; }

        public AnimatedProperty(Component target, string id, AnimatedPropertyGetter getter, AnimatedPropertySetter setter)
        {
            Target = target;
            Id = id;
            Getter = getter;
            Setter = setter;
        }

        public AnimatedProperty(Component target, string id)
        {
            Id = id;
            Target = target;
            var type = target.GetType();
            // The property is looked up first, so a property wins over a field with the same name.
            MemberInfo member = type.GetProperty(id);
            if (member == null)
            {
                member = type.GetField(id);
            }

            // The lambdas capture the member found once here and the target, so no reflection
            // lookup is repeated on each Get or Set.
            Getter = () => member.GetMemberValue(target);
            Setter = value => member.SetMemberValue(target, value);
        }

        public object Get() => Getter();
        public void Set(object value) => Setter(value);
    }
}
