/*
 * Playback component that shows a texture asset on the RawImage of its own GameObject. It sets the
 * image's texture when media is assigned and clears it on disposal.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.BaseUnity
{
    public class ImagePlayback : MediaPlayback<ITextureAsset>, IDisplayablePlayback
    {
        private RawImage _image;
        public RawImage ImageDisplay => _image;

        private void Awake()
        {
            // The base media setter activates the GameObject before calling OnSetMedia, which lets
            // this Awake run first on an object that starts inactive.
            _image = GetComponent<RawImage>();
        }

        protected override void OnSetMedia(ITextureAsset media)
        {
            _image.texture = media.Target;
        }

        public override void Dispose()
        {
            base.Dispose();

            _image.texture = null;
        }
    }
}
