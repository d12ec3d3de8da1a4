using System;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// Media whose content is made on Load and released on Dispose; a playback loads it when set.
    /// </summary>
    public interface ILoadableMedia : IMedia, IDisposable
    {
        bool IsLoaded { get; }
        void Load();
    }
}
