using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Non-generic base so callers can hold any media object and set its asset as a plain
    /// MediaAsset.
    /// </summary>
    [DefaultFolder("Data/Media", Order = -2)]
    public abstract class MediaObject : XRData, IMediaObject
    {
        [SerializeField] private bool _exposed;

        public MediaAsset Asset
        {
            get => Internal_GetAsset();
            set => Internal_SetAsset(value);
        }

        public bool Exposed
        {
            get => _exposed;
            set => _exposed = value;
        }

        /// <summary>
        /// Both throw if no asset is assigned.
        /// </summary>
        public string MediaName => Asset.Name;
        public string MediaId => Asset.AssetId;

        public static TObject Create<TObject>(MediaAsset asset)
            where TObject : MediaObject
        {
            // A new node named after the asset. The asset is assigned after AddComponent, so Awake
            // runs before Asset is set.
            var component = XRNode.New(asset.Name).AddComponent<TObject>();
            component.Asset = asset;
            return component;
        }

        protected abstract MediaAsset Internal_GetAsset();
        protected abstract void Internal_SetAsset(MediaAsset value);
    }

    public abstract class MediaObject<TAsset, TMedia> : MediaObject
        where TAsset : MediaAsset<TMedia> where TMedia : UnityEngine.Object
    {
        [SerializeField] private TAsset _asset;

        /// <summary>
        /// Hides the base Asset with the typed one. Both read the same _asset field through
        /// Internal_GetAsset.
        /// </summary>
        public new TAsset Asset
        {
            get => _asset;
            set => _asset = value;
        }

        /// <summary>
        /// This is a shortcut to the media! It means that instead of getting the asset
        /// and then getting the Audio from it, we just get the Audio directly from it.
        /// However, we still expose the asset in case we need it!
        /// </summary>
        public TMedia Media
        {
            get => Asset != null ? Asset.Target : null;
        }

        protected override MediaAsset Internal_GetAsset()
        {
            return _asset;
        }

        protected override void Internal_SetAsset(MediaAsset value)
        {
            // The cast throws InvalidCastException if an asset of a different type is assigned
            // through the base property.
            _asset = (TAsset) value;
        }
    }
}
