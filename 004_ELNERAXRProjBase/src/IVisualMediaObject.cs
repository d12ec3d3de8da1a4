namespace ELNERA.XRProjBase
{
    /// <summary>
    /// A media object that can be shown (an image or a video).
    /// </summary>
    public interface IVisualMediaObject : IMediaObject
    {
    }
}
