/*
 * Imports .pdf files as media: reads the whole file into a byte array, creates an in-memory
 * PDFAsset ScriptableObject, loads the bytes into it and returns it to the MediaImporter base.
 */
using Cysharp.Threading.Tasks;
using Paroxe.PdfRenderer;
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.XRPlatform
{
    [ImportAsset(Category.Image, new[] { ".pdf" })]
    public class PDFImporter : MediaImporter<PDFMediaAsset, PDFAsset>
    {

        public PDFImporter(IFileReader reader, AssetMetadata meta) : base(reader, meta)
        {
        }

        protected async override UniTask<PDFAsset> ImportMedia(IFileReader reader)
        {
            byte[] bytes = await reader.ReadBytesAsync();
            PDFAsset pdfAsset = ScriptableObject.CreateInstance<PDFAsset>();
            pdfAsset.Load(bytes);
            return pdfAsset;
        }
    }
}
