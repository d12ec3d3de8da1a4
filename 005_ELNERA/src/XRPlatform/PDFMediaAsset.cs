/*
 * Wraps an imported PDFAsset as pageable media: when the target is set, a PDFDocument is opened
 * from the asset's file content, and page count, size and thumbnail all read from that document.
 * The document is released on Dispose and on OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using Paroxe.PdfRenderer;
using System.Collections;
using ELNERA.BaseUnity;

namespace ELNERA.XRPlatform
{
    public class PDFMediaAsset : MediaAsset<PDFAsset>, IPageableMedia
    {
        // cache><

        private static Texture2D _defaultThumbnail;
        public static Texture2D DefaultThumbnail
        {
            get
            {
                // Loaded from Resources on first access and cached in a static field shared by all
                // instances.
                if (_defaultThumbnail.IsRefNull())
                {
                    _defaultThumbnail = Resources.Load<Texture2D>("Default_PDF_Background");
                }
                return _defaultThumbnail;
            }
        }

        // <
        // getters><

        public PDFDocument Document { get; private set; }

        public int PageCount => Document.GetPageCount();

        // <
        // IMedia><

        public Vector2 Size => Document.GetPageSize(0);

        protected override IEnumerable<Texture2D> GetThumbnails()
        {
            var renderer = new PDFRenderer();
            // Only page 0 is rendered; the renderer is disposed once enumeration moves past that
            // single texture.
            yield return renderer.RenderPageToTexture(Document.GetPage(0));
            renderer.Dispose();
        }

        // <IMedia
        // internal><

        protected override void Internal_SetTarget(UnityEngine.Object value)
        {
            var asset = (PDFAsset)value;
            Document = new PDFDocument(asset.m_FileContent);
            base.Internal_SetTarget(value);
        }

        private void OnDestroy()
        {
            Document?.Dispose();
        }

        public override void Dispose()
        {
            Document?.Dispose();
            base.Dispose();
        }

        // <
    }
}
