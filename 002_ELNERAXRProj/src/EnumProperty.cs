namespace ELNERA.XRProj
{
    /// <summary>
    /// Enum-valued property shown as a drop-down of PropertyType's values; their names are
    /// localized unless LocalizeValues is off.
    /// </summary>
    public class EnumProperty : MemberProperty
    {
        public bool LocalizeValues { get; set; } = true;

        public EnumProperty(string name, MemberGetter get, MemberSetter set) : base(name, get, set)
        {
        }
    }
}
