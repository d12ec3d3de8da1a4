using System;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Reads and sets the display flags of a scene's layers, and tells when a layer's flags change.
    /// </summary>
    public interface IXRLayerManager
    {
        event Action<XRLayer> OnUpdateLayerFlags;

        XRLayer GetLayer(string id);
        void SetFlags(string layerId, XRLayerFlag flags);
    }
}
