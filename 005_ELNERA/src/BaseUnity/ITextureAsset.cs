using UnityEngine;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// Displayable media backed by a texture.
    /// </summary>
    public interface ITextureAsset : IDisplayableMedia
    {
        Texture Target { get; }
    }
}
