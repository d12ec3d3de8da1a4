/*
 * Builds the import dialog's extension filters from the image and audio extensions that AssetUtils
 * supports, stripping the dots because the dialog lists extensions without them.
 */
using System.Linq;
using ELNERA.BaseUnity;
using SFB;

namespace ELNERA.XRProj
{
    public partial class LibraryMediaView
    {
        /// <summary>
        /// The import dialog's filters: every media file, then images and audio apart.
        /// </summary>
        private static ExtensionFilter[] CreateMediaFilter()
        {
            var images = Formats(Category.Image);
            var audio = Formats(Category.Audio);
            return new[]
            {
                new ExtensionFilter("Media", images, audio),
                new ExtensionFilter("Images", images),
                new ExtensionFilter("Audio", audio)
            };
        }

        /// <summary>
        /// For example, ".png" becomes "png"; TrimStart removes every leading dot.
        /// </summary>
        private static string[] Formats(Category category) =>
            AssetUtils.GetSupportedExtensionsByCategory(category).Select(e => e.TrimStart('.')).ToArray();
    }
}
