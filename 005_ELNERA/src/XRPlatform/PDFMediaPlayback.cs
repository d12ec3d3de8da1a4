/*
 * Shows a PDF page as a texture: each render resizes the texture to the current page at the
 * current zoom and draws the page into it with a PDFRenderer. Page changes render at once and
 * raise OnChangePage, while zoom changes only mark the view dirty, and LateUpdate renders them at
 * most once per _renderTimer seconds. The renderer exists only while the component is enabled.
 */
using Paroxe.PdfRenderer;
using System;
using UnityEngine;
using ELNERA.BaseUnity;

namespace ELNERA.XRPlatform
{
    public class PDFMediaPlayback : ZoomableMediaPlayback<PDFMediaAsset>, IPageablePlayback
    {
        // variables><

        [SerializeField]
        private float _renderTimer = 0.5f;

        private Texture2D _texture;

        private PDFRenderer _renderer;

        private bool _isDirty = true;
        private float _lastRenderTime = 0f;

        // <
        // getters/setters><

        public override float Zoom
        {
            get => base.Zoom;

            set
            {
                base.Zoom = value;
                SetDirty();
            }
        }

        public int Page
        {
            get => _page;

            set
            {
                // The value is not clamped, so it must be a valid 0-based page index.
                _page = value;
                Render();
                OnChangePage?.Invoke(_page);
            }
        }

        public int PageCount => Media.PageCount;

        public event Action<int> OnChangePage;

        // <
        // logic><

        protected override Texture2D MediaTexture => _texture;
        private int _page;

        // <
        // refs><

        public PDFDocument Document => Media.Document;

        // <
        // Monobehaviors><

        protected override void Awake()
        {
            _texture = new Texture2D(1, 1)
            {
                filterMode = FilterMode.Bilinear,
                anisoLevel = 8
            };
            base.Awake();
        }

        private void OnEnable()
        {
            _renderer = new PDFRenderer();
        }

        private void OnDisable()
        {
            _renderer?.Dispose();
        }

        private void LateUpdate()
        {
            // Example: with the default 0.5 s, a second of continuous zoom changes gives at most
            // about two renders, and a pending change is still drawn once the interval passes.
            if (_isDirty && Time.time - _lastRenderTime > _renderTimer)
            {
                Render();
            }
        }

        // <
        // internal><

        private void Render()
        {
            var page = Document.GetPage(Page);
            var bounds = page.GetPageSize(Zoom);
            _texture.Resize((int)bounds.x, (int)bounds.y);
            // Rendering into the existing texture reuses one Texture2D for every page and zoom
            // level.
            _renderer.RenderPageToExistingTexture(page, _texture);
            _isDirty = false;
            _lastRenderTime = Time.time;
        }

        private void SetDirty()
        {
            UpdateZoom();
            _isDirty = true;
        }

        protected override void OnSetMedia(PDFMediaAsset media)
        {
            base.OnSetMedia(media);
            Page = 0;
            Render();
        }

        // <
    }
}
