namespace ELNERA.XRSerializer
{
    /// <summary>
    /// One entry of a saved tree: a plain object with its components, or a prefab instance with its
    /// changes.
    /// </summary>
    public interface IXRObjectData
    {
    }
}
