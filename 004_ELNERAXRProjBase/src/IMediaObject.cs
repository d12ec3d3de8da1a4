namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Marks a scene node that holds a media asset.
    /// </summary>
    public interface IMediaObject
    {
    }
}
