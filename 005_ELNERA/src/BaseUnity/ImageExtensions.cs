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
    }
}
