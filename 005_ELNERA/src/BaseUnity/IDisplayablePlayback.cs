using UnityEngine.UI;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// A playback that shows its media on a RawImage.
    /// </summary>
    public interface IDisplayablePlayback : IMediaPlayback
    {
        RawImage ImageDisplay { get; }
    }
}
