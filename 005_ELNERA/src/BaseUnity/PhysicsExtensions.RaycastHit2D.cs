/*
 * Adds a tag check and an in-plane tangent for 2D raycast hits.
 */
using UnityEngine;

namespace ELNERA.BaseUnity {
  public static class RaycastHit2DExtension {
    public static bool MatchTag(this RaycastHit2D hit, string tag) {
      return hit.transform.tag == tag;
    }

    public static Vector2 Tangent(this RaycastHit2D hit) {
      // For hit normal (0,1), crossing with +Z gives tangent (1,0).
      return Vector3.Cross(hit.normal, Vector3.forward);
    }
  }
}
