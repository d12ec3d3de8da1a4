using System;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// A playback that shows one page at a time; Page is 0-based.
    /// </summary>
    public interface IPageablePlayback : IMediaPlayback
    {
        int Page { get; set; }
        int PageCount { get; }
        event Action<int> OnChangePage;
    }
}
