using System;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// An asset of a project or library, found by its id in the asset database. Dispose releases what
    /// the asset holds once its container is unloaded.
    /// </summary>
    public interface IXRAsset : IDisposable
    {
        string AssetId { get; set; }
        string Name { get; set; }
        bool IsPersistent { get; set; }
    }
}
