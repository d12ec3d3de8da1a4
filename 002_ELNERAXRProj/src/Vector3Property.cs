namespace ELNERA.XRProj
{
    /// <summary>
    /// Vector3 property; with a limit range each axis stays between -LimitRange and LimitRange.
    /// </summary>
    public class Vector3Property : GenericProperty<UnityEngine.Vector3>
    {
        public bool HasLimits { get; private set; }
        public float LimitRange { get; private set; }

        public Vector3Property(string name, MemberGetter get, MemberSetter set) : base(name, get, set)
        {
        }

        public void SetLimitRange(float range)
        {
            HasLimits = true;
            LimitRange = range;
        }
    }
}
