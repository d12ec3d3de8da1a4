using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.BaseUnity
{
    public static class RawImageExtensions
    {
        /// <summary>
        /// Sizes the image to the largest rect with its texture's aspect that fits in its parent.
        /// Does nothing without a texture or a parent rect.
        /// </summary>
        public static void FixAspectRatio(this RawImage image)
        {
            var texture = image.texture;
            var parent = image.rectTransform.parent as RectTransform;
            if (texture == null || parent == null || texture.height == 0)
                return;

            var aspect = (float)texture.width / texture.height;
            var area = parent.rect.size;
            image.rectTransform.sizeDelta = area.x / area.y > aspect
                ? new Vector2(area.y * aspect, area.y)
                : new Vector2(area.x, area.x / aspect);
        }
    }
}
