/*
 * Shared colour values: two teal accents given as 0–255 channels, and three grays getting lighter
 * from the first to the third.
 */
using UnityEngine;

namespace ELNERA.XRProjBase
{
    public class XRProjColors
    {
        public static readonly Color AccentColor1 = new Color(90/255f, 210/255f, 210/255f);
        public static readonly Color AccentColor2 = new Color(30/255f, 121/255f, 121/255f);

        public static readonly Color BackgroundColor1 = new Color(0.15f, 0.15f, 0.15f);
        public static readonly Color BackgroundColor2 = new Color(0.18f, 0.18f, 0.18f);
        public static readonly Color BackgroundColor3 = new Color(0.26f, 0.26f, 0.26f);
    }
}
