/*
 * Clips against a sphere: the local Center goes to world space, and the radius is multiplied by
 * the largest axis of the lossy scale, e.g. Radius 5 under scale (1, 2, 1) gives 10. The gizmo
 * uses the full transform, so under non-uniform scale it shows an ellipsoid.
 */
using ELNERA.Core;
using UnityEngine;

namespace ELNERA.BaseUnity
{
    [ExecuteInEditMode]
    public class SphereClipArea : ClipArea
    {
        public Vector3 Center = Vector3.zero;
        public float Radius = 5;

        public const string SPHERE_POS = "_spherePos";
        public const string SPHERE_RADIUS = "_sphereRadius";

        float Scale()
        {
            return Mathf.Max(new float[] { transform.lossyScale.x, transform.lossyScale.y, transform.lossyScale.z });
        }

        public override string Keyword => SPHERE;

        public override void SetShaderAttributes(Material material)
        {
            SetShaderKeywords(material);

            var spherePos = transform.TransformPoint(Center);
            material.SetVector(SPHERE_POS, spherePos);
            material.SetFloat(SPHERE_RADIUS, GetRadius());
        }

        public override void DrawGizmos()
        {
            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.DrawWireSphere(Center, Radius);
        }

        float GetRadius()
        {
            return Radius * Scale();
        }
    }
}
