/*
 * Grid line element whose width is fixed from LineWidth on Awake and whose fade is set through the
 * image alpha.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRProj
{
    public class GridLine : GridItem
    {
        public float LineWidth = 2;
        public Image Image;

        public void SetAlpha(float alpha)
        {
            // Only alpha changes; the RGB channels of the image color are kept.
            Color color = Image.color;
            color.a = alpha;
            Image.color = color;
        }

        private void Awake()
        {
            var size = UITransform.sizeDelta;
            size.x = LineWidth;
            UITransform.sizeDelta = size;
        }
    }
}
