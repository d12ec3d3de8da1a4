/*
 * Expresses a 3D rigidbody's world velocity in the body's local axes.
 */
using UnityEngine;

namespace ELNERA.BaseUnity {
  public static class RigidbodyExtension {
    public static Vector3 LocalVelocity(this Rigidbody body) {
      // InverseTransformVector is affected by the transform's scale, so scaled bodies get scaled
      // results.
      return body.transform.InverseTransformVector(body.velocity);
    }
  }
}
