namespace ELNERA.XRProj
{
    /// <summary>
    /// Numeric property: an int member is edited as an integer, anything else as a float.
    /// </summary>
    public class NumberProperty : MemberProperty
    {
        public bool Integer => PropertyType == typeof(int);

        public NumberProperty(string name, MemberGetter get, MemberSetter set) : base(name, get, set)
        {
        }

        protected override System.Type Internal_GetPropertyType() => typeof(float);
    }
}
