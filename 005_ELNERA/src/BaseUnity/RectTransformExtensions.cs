/*
 * Provides rectangle normalization, RectTransform lookup and size, and helpers that make a
 * RectTransform stretch to fill its parent.
 */
using UnityEngine;

namespace ELNERA.BaseUnity {
  public static class RectTransformExtensions {
    /// <summary>
    /// Moves the origin to the far edge and makes the size positive, so x = 10 with width -4
    /// becomes x = 6 with width 4.
    /// </summary>
    public static Rect FixNegativeSize(this Rect rect) {
      rect = new Rect(rect);

      if (rect.width < 0.0f) {
        rect.x += rect.width;
        rect.width = Mathf.Abs(rect.width);
      }

      if (rect.height < 0.0f) {
        rect.y += rect.height;
        rect.height = Mathf.Abs(rect.height);
      }

      return rect;
    }

    public static RectTransform GetRectTransform(this Component component) {
      return component.GetComponent<RectTransform>();
    }

    public static RectTransform GetRectTransform(this Transform transform) {
      return transform.GetComponent<RectTransform>();
    }

    public static Vector2 GetSize(this RectTransform transform) {
      return transform.rect.size;
    }

    public static void SetParentAndFit(this RectTransform rect, Transform parent) {
      // With false, the local layout is kept rather than the world position, and the fit below
      // then sets the final values.
      rect.SetParent(parent, false);
      FitToParent(rect);
    }

    public static void FitToParent(this RectTransform rect) {
      // Anchors at 0 and 1 with zero position and zero size delta make the rectangle exactly cover
      // its parent.
      rect.anchorMin = Vector2.zero;
      rect.anchorMax = Vector2.one;
      rect.anchoredPosition = Vector2.zero;
      rect.sizeDelta = Vector2.zero;
    }
  }
}
