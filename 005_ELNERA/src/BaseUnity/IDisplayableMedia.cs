namespace ELNERA.BaseUnity
{
    /// <summary>
    /// Media shown as a picture of a known size in pixels.
    /// </summary>
    public interface IDisplayableMedia : IMedia
    {
        int Width { get; }
        int Height { get; }
    }
}
