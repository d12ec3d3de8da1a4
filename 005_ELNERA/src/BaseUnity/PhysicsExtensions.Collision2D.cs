/*
 * Routes 2D collision layer and tag checks through the other collider's extensions, and derives a
 * contact normal and tangent from the first contact point. The position-aware Normal flips normal
 * components so they point toward a given position, and both Tangent methods rotate their normal
 * within the XY plane.
 */
using UnityEngine;

namespace ELNERA.BaseUnity {
  public static class Collision2DExtension {
    public static bool MatchLayer(this Collision2D collision, LayerMask layerMask) {
      return collision.collider.MatchLayer(layerMask);
    }

    public static bool MatchLayer(this Collision2D collision, string layerName) {
      return collision.collider.MatchLayer(layerName);
    }

    public static bool MatchTag(this Collision2D collision, string tag) {
      return collision.collider.MatchTag(tag);
    }

    public static Vector2 Normal(this Collision2D collision) {
      // Requires at least one contact, because the first entry is read without a count check.
      return collision.contacts[0].normal;
    }

    public static Vector2 Normal(this Collision2D collision, Vector2 colliderPosition) {
      // Direction from the contact point toward the given position, used only for the signs of its
      // components.
      var direction = colliderPosition - collision.contacts[0].point;
      var normal = collision.Normal();

      // Flips each axis whose sign disagrees with the direction: normal (0,-1) and direction
      // (0.3,2) give (0,1), while a zero component is never flipped.
      if ((normal.x > 0.0f && direction.x < 0.0f) || (normal.x < 0.0f && direction.x > 0.0f))
        normal = normal.SetX(normal.x * -1.0f);
      if ((normal.y > 0.0f && direction.y < 0.0f) || (normal.y < 0.0f && direction.y > 0.0f))
        normal = normal.SetY(normal.y * -1.0f);

      return normal;
    }

    public static Vector2 Tangent(this Collision2D collision) {
      // Crossing the normal with +Z rotates it within the XY plane: normal (0,1) gives tangent
      // (1,0).
      return Vector3.Cross(collision.Normal(), Vector3.forward);
    }

    public static Vector2 Tangent(this Collision2D collision, Vector2 colliderPosition) {
      return Vector3.Cross(collision.Normal(colliderPosition), Vector3.forward);
    }

  }
}
