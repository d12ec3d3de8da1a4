/*
 * Extension methods for Rigidbody2D that check its tag, change its velocity in world or body-local
 * space, and push it with explosion force over several physics steps.
 */
using UnityEngine;
using System.Collections;

namespace ELNERA.BaseUnity {
  public static class Rigidbody2DExtension {
    public static bool MatchTag(this Rigidbody2D body, string tag) {
      return body.CompareTag(tag);
    }

    public static void AddVelocity(this Rigidbody2D rigidbody, Vector2 velocity) {
      rigidbody.velocity += velocity;
    }

    public static void AddRelativeVelocity(this Rigidbody2D rigidbody, Vector2 velocity) {
      // Converts the velocity from body-local into world space before adding it to the world-space
      // velocity.
      velocity = rigidbody.transform.TransformDirection(velocity);
      rigidbody.velocity += velocity;
    }

    public static void SetVelocity(this Rigidbody2D rigidbody, Vector2 velocity) {
      rigidbody.velocity = velocity;
    }

    public static Vector2 LocalVelocity(this Rigidbody2D rigidbody) {
      // Converts the world-space velocity into body-local space; the Vector3 result becomes a
      // Vector2, dropping z.
      return rigidbody.transform.InverseTransformDirection(rigidbody.velocity);
    }

    public static Vector2 TangentialVelocity(this Rigidbody2D rigidbody, Vector2 tangent) {
      return rigidbody.velocity.WorldToSpaceDirection(tangent);
    }

    /// <summary>
    /// This is an iterator, so it has no effect until a caller runs it, for example with
    /// StartCoroutine.
    /// </summary>
    public static IEnumerator AddExplosionForce(this Rigidbody2D body, Vector2 position, float radius, float force, float upwardsModifier) {
      while (MathUtils.CalculateExplosionForce(body, position, radius, force, upwardsModifier, out var resultingForce)) {
        body.AddForce(resultingForce);
        // Waiting for the next fixed step applies the force once per physics step for as long as
        // the calculation keeps returning true.
        yield return new WaitForFixedUpdate();
      }
    }
  }
}
