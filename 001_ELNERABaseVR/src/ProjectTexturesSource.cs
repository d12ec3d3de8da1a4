using System;
using UnityEngine;

namespace ELNERA.BaseVR
{
    using BaseUnity;

    /// <summary>
    /// Makes textures declared in the editor available to be displayed in the media screen
    /// </summary>
    public class ProjectTexturesSource : ProjectAssetSource<Texture2D, ImageAsset, TextureInfo>
    {
        /// <summary>
        /// Textures need no loading, so they are added at once during Awake.
        /// </summary>
        public override void GetData(Texture2D asset, Action<UnityEngine.Object> onReady)
        { 
            onReady.Invoke(asset);
        }
    }
    
    [Serializable]
    public class TextureInfo : AssetInfo<Texture2D> {}
}
