using System;

namespace ELNERA.XRProj
{
    /// <summary>
    /// A row bound to a member of each inspected object through a getter and a setter. The type is
    /// the member's when the inspector sets it, else the one the kind of property gives.
    /// </summary>
    public abstract class MemberProperty : InspectorProperty
    {
        private MemberGetter _getter;
        private MemberSetter _setter;
        private Type _propertyType;

        /// <summary>
        /// The drawer polls the value every frame and shows changes made elsewhere.
        /// </summary>
        public bool WatchChanges { get; set; }

        public Type PropertyType
        {
            get => _propertyType ?? Internal_GetPropertyType();
            set => _propertyType = value;
        }

        protected MemberProperty(string name, MemberGetter get, MemberSetter set) : base(name)
        {
            ConfigureGetSet(get, set);
        }

        public void ConfigureGetSet(MemberGetter get, MemberSetter set)
        {
            _getter = get;
            _setter = set;
        }

        public object Get(object instance) => _getter(instance);

        public void Set(object instance, object value) => _setter(instance, value);

        protected virtual Type Internal_GetPropertyType() => typeof(object);
    }
}
