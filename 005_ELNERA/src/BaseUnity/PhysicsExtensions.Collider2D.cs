/*
 * Gives 2D colliders shortcuts for layer and tag tests, the bounds center, a layer mask built from
 * the collider's own layer, and a raycast that reports only hits on this particular collider. The
 * collision extensions delegate their layer and tag checks to these methods.
 */
using UnityEngine;

namespace ELNERA.BaseUnity {
  public static class Collider2DExtension {
    public static bool MatchLayer(this Collider2D collider, LayerMask layerMask) {
      // Tests the bit for the collider's layer: layer 8 gives 1 << 8 = 256, which matches when bit
      // 8 of the mask is set.
      return (layerMask.value & (1 << collider.gameObject.layer)) == (1 << collider.gameObject.layer);
    }

    public static Vector2 Center(this Collider2D collider) {
      return collider.bounds.center;
    }

    public static bool MatchLayer(this Collider2D collider, string layerName) {
      return collider.gameObject.layer == LayerMask.NameToLayer(layerName);
    }

    public static bool MatchTag(this Collider2D collider, string tag) {
      return collider.CompareTag(tag);
    }

    public static LayerMask GetLayerMask(this Collider2D collider) {
      // Goes from layer index to name and back to a mask, so the result has only the bit for this
      // collider's layer.
      return LayerMask.GetMask(LayerMask.LayerToName(collider.gameObject.layer));
    }

    public static bool Raycast(this Collider2D collider, Ray2D ray, out RaycastHit2D hit, float distance) {
      // Casts against every 2D collider along the ray, then scans the results for this one.
      var hits = Physics2D.RaycastAll(ray.origin, ray.direction, distance);

      for (int i = 0; i < hits.Length; i++) {
        if (hits[i].collider == collider) {
          hit = hits[i];
          return true;
        }
      }

      // On a miss, hit is a default value and the result is false.
      hit = new RaycastHit2D();
      return false;
    }

    public static T GetComponentInHierarchy<T>(this Component component) {
      // Starts at the root transform, so the search also covers the root itself and sibling
      // branches, not only this object's children.
      return component.transform.root.GetComponentInChildren<T>();
    }
  }
}
