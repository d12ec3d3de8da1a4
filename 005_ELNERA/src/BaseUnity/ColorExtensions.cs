using UnityEngine;

namespace ELNERA.BaseUnity
{
    public static class ColorExtensions
    {
        /// <summary>
        /// The same color with the alpha replaced.
        /// </summary>
        public static Color SetA(this Color color, float a)
        {
            color.a = a;
            return color;
        }
    }
}
