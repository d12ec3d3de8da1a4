namespace ELNERA.XRSerializer
{
    /// <summary>
    /// Marks a component whose serializable members are saved with its object and which other saved
    /// members may reference by its object's serialization id.
    /// </summary>
    public interface IXRComponent
    {
    }
}
