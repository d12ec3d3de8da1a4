/*
 * Draws an editor gizmo for a clipping plane: a translucent square of side DebugSize in the
 * object's local XZ plane and an opaque ray of the same length along local down, both following
 * the transform including its scale.
 */
using UnityEngine;

namespace ELNERA.BaseUnity
{
    public class ClippingPlaneGizmo : MonoBehaviour
    {
        public Vector3 Position => transform.position;

        public Quaternion Rotation => transform.rotation;

        public Color DebugColor = new Color(1, 0, 0, 0.15f);
        public float DebugSize = 100f;

        void OnDrawGizmos()
        {
            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.color = DebugColor;
            Gizmos.DrawCube(Vector3.zero, new Vector3(DebugSize, 0, DebugSize));

            Color rayColor = DebugColor;
            rayColor.a = 1;
            Gizmos.color = rayColor;
            Gizmos.DrawRay(Vector3.zero, -Vector3.up * DebugSize);
        }
    }
}
