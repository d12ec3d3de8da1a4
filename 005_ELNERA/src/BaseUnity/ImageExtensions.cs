using UnityEngine.UI;

namespace ELNERA.BaseUnity
{
    public static class ImageExtensions
    {
        /// <summary>
        /// Draws the sprite as a plain quad instead of its generated tight mesh, so sprites
        /// assigned at run time show whole.
        /// </summary>
        public static void DisableSpriteOptimizations(this Image image)
        {
            image.useSpriteMesh = false;
        }

        /// <summary>
        /// Changes only the alpha of the graphic's colour.
        /// </summary>
        public static void SetAlpha(this Graphic graphic, float alpha)
        {
            var color = graphic.color;
            color.a = alpha;
            graphic.color = color;
        }
    }
}
