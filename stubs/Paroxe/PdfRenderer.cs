// Stand-in for Paroxe PDF Renderer (paid asset): documents are read with PdfPig for their page
// count and page sizes (in points); drawing pages is a renderer's work, so a rendered page is a
// blank white texture of the page's size.
using System;
using UglyToad.PdfPig;
using UnityEngine;

namespace Paroxe.PdfRenderer
{
    /// <summary>A PDF file kept as an asset: its bytes.</summary>
    public partial class PDFAsset : ScriptableObject
    {
        public byte[] m_FileContent;

        public void Load(byte[] bytes)
        {
            m_FileContent = bytes;
        }
    }

    public partial class PDFDocument : IDisposable
    {
        private PdfDocument _document;

        /// <summary>Throws when the bytes are not a PDF.</summary>
        public PDFDocument(byte[] bytes)
        {
            _document = PdfDocument.Open(bytes);
        }

        public bool IsValid => _document != null;

        public int GetPageCount() => _document.NumberOfPages;

        /// <summary>Page size in points; pages count from 0.</summary>
        public Vector2 GetPageSize(int pageIndex)
        {
            var page = _document.GetPage(pageIndex + 1);
            return new Vector2((float)page.Width, (float)page.Height);
        }

        public PDFPage GetPage(int pageIndex)
        {
            if (pageIndex < 0 || pageIndex >= GetPageCount())
                throw new ArgumentOutOfRangeException(nameof(pageIndex));
            return new PDFPage(this, pageIndex);
        }

        public void Dispose()
        {
            _document?.Dispose();
            _document = null;
        }
    }

    public partial class PDFPage
    {
        public PDFDocument Document { get; }
        public int PageIndex { get; }

        internal PDFPage(PDFDocument document, int pageIndex)
        {
            Document = document;
            PageIndex = pageIndex;
        }

        public Vector2 GetPageSize(float scale = 1f) => Document.GetPageSize(PageIndex) * scale;
    }

    public partial class PDFRenderer : IDisposable
    {
        public Texture2D RenderPageToTexture(PDFPage page)
        {
            var size = page.GetPageSize();
            var texture = new Texture2D(Mathf.Max(1, (int)size.x), Mathf.Max(1, (int)size.y));
            RenderPageToExistingTexture(page, texture);
            return texture;
        }

        /// <summary>Fills the texture, at whatever size it has, with the page's white.</summary>
        public void RenderPageToExistingTexture(PDFPage page, Texture2D texture)
        {
            texture.Fill(new Color32(255, 255, 255, 255));
            texture.Apply();
        }

        public void Dispose() { }
    }
}
