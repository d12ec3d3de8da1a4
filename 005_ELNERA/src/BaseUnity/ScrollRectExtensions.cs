using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.BaseUnity
{
    public static class ScrollRectExtensions
    {
        /// <summary>
        /// Scrolls vertically so that the item, a descendant of the content, sits in the middle of
        /// the viewport as far as the content allows.
        /// </summary>
        public static void ScrollTo(this ScrollRect scroll, RectTransform item)
        {
            var content = scroll.content;
            var viewport = scroll.viewport != null ? scroll.viewport : (RectTransform) scroll.transform;
            var hidden = content.rect.height - viewport.rect.height;
            if (hidden <= 0) return;

            var itemCenter = (Vector2) content.InverseTransformPoint(item.TransformPoint(item.rect.center));
            var fromTop = content.rect.yMax - itemCenter.y;
            scroll.verticalNormalizedPosition = 1 - Mathf.Clamp01((fromTop - viewport.rect.height / 2) / hidden);
        }
    }
}
