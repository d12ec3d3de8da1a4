using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// Shows the media texture on a child RawImage inside this rect (the viewport). At zoom 1 the
    /// texture fits the viewport keeping its aspect; zoom scales it, and the normalized scroll picks
    /// which part of larger content is in view (0 left/bottom, 1 right/top).
    /// </summary>
    public abstract class ZoomableMediaPlayback<TMedia> : MediaPlayback<TMedia>, IZoomableMediaPlayback, IDisplayablePlayback
        where TMedia : IMedia
    {
        private RectTransform _viewport;
        private RawImage _image;
        private float _zoom = 1f;
        private Vector2 _scroll = new Vector2(0.5f, 1f);

        public RawImage ImageDisplay => _image;

        protected abstract Texture2D MediaTexture { get; }

        public virtual float Zoom
        {
            get => _zoom;
            set => _zoom = value;
        }

        public Vector2 NormalizedScroll
        {
            get => _scroll;
            set
            {
                _scroll = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
                ApplyScroll();
            }
        }

        protected virtual void Awake()
        {
            _viewport = GetComponent<RectTransform>();
            _image = GetComponentInChildren<RawImage>(true);
        }

        public Vector2 GetViewportSize() => _viewport.rect.size;

        public Vector2 GetContentSize()
        {
            var viewport = GetViewportSize();
            var texture = MediaTexture;
            if (texture == null || texture.height == 0 || viewport.y <= 0)
                return viewport * _zoom;

            var aspect = (float)texture.width / texture.height;
            var fitted = viewport.x / viewport.y > aspect
                ? new Vector2(viewport.y * aspect, viewport.y)
                : new Vector2(viewport.x, viewport.x / aspect);
            return fitted * _zoom;
        }

        protected override void OnSetMedia(TMedia media)
        {
            _zoom = 1f;
            _scroll = new Vector2(0.5f, 1f);
            UpdateZoom();
        }

        /// <summary>
        /// Sizes the image to the content at the current zoom and keeps the scroll position.
        /// </summary>
        protected void UpdateZoom()
        {
            _image.texture = MediaTexture;
            _image.rectTransform.sizeDelta = GetContentSize();
            ApplyScroll();
        }

        private void ApplyScroll()
        {
            var overflow = Vector2.Max(GetContentSize() - GetViewportSize(), Vector2.zero);
            _image.rectTransform.anchoredPosition = new Vector2((0.5f - _scroll.x) * overflow.x, (0.5f - _scroll.y) * overflow.y);
        }

        public override void Dispose()
        {
            base.Dispose();
            _image.texture = null;
        }
    }
}
