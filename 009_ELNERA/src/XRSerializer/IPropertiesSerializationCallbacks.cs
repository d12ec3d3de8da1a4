namespace ELNERA.XRSerializer
{
    /// <summary>
    /// Lets an object sync its serializable members before they are read, and act on them after they
    /// are written back.
    /// </summary>
    public interface IPropertiesSerializationCallbacks
    {
        void BeforeSerialize();
        void AfterDeserialize();
    }
}
