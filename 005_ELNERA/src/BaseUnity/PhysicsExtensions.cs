/*
 * Provides tag and layer tests for 3D colliders and collisions, plus the first contact's normal
 * and point. The collision layer checks delegate to the collider methods.
 */
using UnityEngine;

namespace ELNERA.BaseUnity {
  public static class ColliderExtension {
    public static bool MatchTag(this Collider collider, string tag) {
      return collider.CompareTag(tag);
    }

    public static LayerMask GetLayerMask(this Collider collider) {
      string layerName = LayerMask.LayerToName(collider.gameObject.layer);
      return LayerMask.GetMask(layerName);
    }

    public static bool MatchLayer(this Collider collider, LayerMask layerMask) {
      // Tests the bit for the collider's layer: layer 3 gives 1 << 3 = 8, which matches when bit 3
      // of the mask is set.
      return (layerMask.value & (1 << collider.gameObject.layer)) == (1 << collider.gameObject.layer);
    }

    public static bool MatchLayer(this Collider collider, string layerName) {
      // Compares the layer index with the index looked up by name.
      return collider.gameObject.layer == LayerMask.NameToLayer(layerName);
    }
  }

  public static class CollisionExtension {
    public static bool MatchTag(this Collision collision, string tag) {
      return collision.gameObject.CompareTag(tag);
    }

    public static Vector3 Normal(this Collision collision) {
      // Both contact accessors require at least one contact, because entry 0 is read without a
      // check.
      return collision.contacts[0].normal;
    }

    public static Vector3 Point(this Collision collision) {
      return collision.contacts[0].point;
    }

    public static bool MatchLayer(this Collision collision, LayerMask layerMask) {
      return collision.collider.MatchLayer(layerMask);
    }

    public static bool MatchLayer(this Collision collision, string layerName) {
      return collision.collider.MatchLayer(layerName);
    }
  }
}
