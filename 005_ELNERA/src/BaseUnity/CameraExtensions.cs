using System.Collections.Generic;
using UnityEngine;

namespace ELNERA.BaseUnity
{
    public static class CameraExtensions
    {
        /// <summary>
        /// Distance from which the camera sees the whole of the targets' renderers: the sphere
        /// around their joint bounds fits the narrower of the two fields of view. Targets without
        /// renderers count as a point at their position.
        /// </summary>
        public static float CalculateFrameDistance(this Camera camera, IReadOnlyList<Transform> targets, out Vector3 boundsCenter)
        {
            var bounds = new Bounds(targets.Count > 0 ? targets[0].position : Vector3.zero, Vector3.zero);
            foreach (var target in targets)
            {
                bounds.Encapsulate(target.position);
                foreach (var renderer in target.GetComponentsInChildren<Renderer>())
                    bounds.Encapsulate(renderer.bounds);
            }

            boundsCenter = bounds.center;
            var radius = Mathf.Max(bounds.extents.magnitude, 0.01f);
            var verticalHalf = camera.fieldOfView * 0.5f * Mathf.Deg2Rad;
            var horizontalHalf = Mathf.Atan(Mathf.Tan(verticalHalf) * camera.aspect);
            return radius / Mathf.Sin(Mathf.Min(verticalHalf, horizontalHalf));
        }

        public static float CalculateFrameDistance(this Camera camera, Transform target, out Vector3 boundsCenter)
        {
            return camera.CalculateFrameDistance(new[] { target }, out boundsCenter);
        }

        /// <summary>
        /// The height of the view at a distance in front of the camera (the orthographic view's
        /// height at any distance).
        /// </summary>
        public static float GetFrustromHeight(this Camera camera, float distance)
        {
            return camera.orthographic
                ? camera.orthographicSize * 2f
                : 2f * distance * Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        /// <summary>
        /// The world length that sizeInPixels pixels of the screen span at the depth of point.
        /// </summary>
        public static float GetSizeAtPoint(this Camera camera, Vector3 point, float sizeInPixels)
        {
            var distance = camera.transform.InverseTransformPoint(point).z;
            return camera.GetFrustromHeight(distance) * sizeInPixels / camera.pixelHeight;
        }
    }
}
