using System;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Member property of a value of type T; drawers pick it by T.
    /// </summary>
    public class GenericProperty<T> : MemberProperty
    {
        public GenericProperty(string name, MemberGetter get, MemberSetter set) : base(name, get, set)
        {
        }

        protected override Type Internal_GetPropertyType() => typeof(T);
    }
}
