/*
 * Importer registered for .jpg and .png at importer version 0 in the Image category. It reads all
 * bytes from the reader and builds a Texture2D from them as the media for an ImageAsset.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace ELNERA.BaseUnity
{
    [ImportAsset(0, Category.Image, ".jpg", ".png")]
    public class ImageImporter : MediaImporter<ImageAsset, Texture2D>
    {
        public ImageImporter(IFileReader reader, AssetMetadata meta) : base(reader, meta)
        {
        }

        protected override async UniTask<Texture2D> ImportMedia(IFileReader reader)
        {
            var bytes = await reader.ReadBytesAsync(true);
            GetProp<TextureFormat>(nameof(ImageAsset.Format), TextureFormat.ARGB32);
            var tex = TextureExtensions.CreateTexture(bytes, TextureFormat.ARGB32);
            return tex;
        }
    }
}
