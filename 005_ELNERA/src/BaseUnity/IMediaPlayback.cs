using System;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// Shows one kind of media; OnLoad tells when new media was set on it.
    /// </summary>
    public interface IMediaPlayback : IDisposable
    {
        event Action<IMedia> OnLoad;
        IMedia Media { get; }
        Type MediaType { get; }
    }
}
