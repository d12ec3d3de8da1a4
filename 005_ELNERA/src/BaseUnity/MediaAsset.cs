/*
 * Defines assets that each wrap one Unity object, the media, along with thumbnails made from it.
 * The untyped Target setter goes through Internal_SetTarget, which in the generic subclass stores
 * the typed media and rebuilds the thumbnail array. Clone copies both the asset and its media.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ELNERA.BaseUnity
{
    public abstract class MediaAsset : ScriptableAsset, IMedia
    {
        public Object Target { get => Internal_GetTarget(); set => Internal_SetTarget(value); }
        protected abstract Object Internal_GetTarget();
        protected abstract void Internal_SetTarget(Object value);
        public abstract Texture2D[] Thumbnails { get; }

        public static T Create<T>(Object media, string id = null, string name = null) where T : MediaAsset
        {
            var asset = New<T>(id, name);
            // This uses the base Target setter, so the thumbnails are built here.
            asset.Target = media;
            return asset;
        }

        public virtual MediaAsset Clone()
        {
            var asset = (MediaAsset)Instantiate(this);
            asset.Name = Name;
            // The copy gets its own media object instead of sharing the original's.
            asset.Internal_SetTarget(CloneTarget());
            return asset;
        }
        protected virtual Object CloneTarget()
        {
            return Instantiate(Target);
        }
    }

    public abstract class MediaAsset<TMedia> : MediaAsset where TMedia : Object
    {
        [SerializeField, IgnoreField]
        private TMedia target;
        /// <summary>
        /// This setter writes the field directly and leaves the thumbnails unchanged.
        /// </summary>
        public new TMedia Target
        {
            get => target;
            set => target = value;
        }

        public override sealed Texture2D[] Thumbnails => _thumbs;
        /// <summary>
        /// This stays null until a target is set through Internal_SetTarget.
        /// </summary>
        private Texture2D[] _thumbs;
        protected override Object Internal_GetTarget() => target;
        protected override void Internal_SetTarget(Object value)
        {
            // A value of any other type throws InvalidCastException.
            target = (TMedia)value;
            _thumbs = GetThumbnails().ToArray();
        }
        protected abstract IEnumerable<Texture2D> GetThumbnails();
    }
}
