namespace ELNERA.XRProj
{
    /// <summary>
    /// Number edited with a slider between Min and Max.
    /// </summary>
    public abstract class SliderProperty : MemberProperty
    {
        public float Min { get; protected set; }
        public float Max { get; protected set; } = 1;

        protected SliderProperty(string name, MemberGetter get, MemberSetter set) : base(name, get, set)
        {
        }
    }
}
