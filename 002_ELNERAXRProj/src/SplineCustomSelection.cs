/*
 * Gives a spline a custom hit test and viewport bounds. The curve and its width come from the
 * XRSpline on the same object, which is looked up in Awake. RayCast walks the curve's world-space
 * approximation one segment at a time and returns the first segment the ray passes close enough
 * to.
 */
using FluffyUnderware.Curvy;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
    public class SplineCustomSelection : CustomSelection
    {
        private XRSpline _spline;
        private CurvySpline Curve => _spline.Curve;
        private float Width => _spline.Width;

        private void Awake()
        {
            _spline = GetComponent<XRSpline>();
        }

        public override bool RayCast(Ray ray, out Vector3 hitPoint)
        {
            Vector3[] approximation = Curve.GetApproximation(Space.World);

            for (int i = 0; i < approximation.Length - 1; i++)
            {
                Vector3 from = approximation[i];
                Vector3 to = approximation[i + 1];
                if (CheckHit(ray, from, to, out hitPoint))
                {
                    return true;
                }
            }

            hitPoint = default;
            return false;
        }

        public override Bounds GetViewBounds(Camera cam)
        {
            // Builds the bounds in viewport coordinates from the control point transforms only.
            // The curve needs at least one control point, because points[0] is read.
            Vector3 GetPosition(CurvySplineSegment segment) =>
                cam.WorldToViewportPoint(segment.transform.position);

            var points = Curve.ControlPointsList;
            var bounds = new Bounds(GetPosition(points[0]), Vector3.zero);

            for (int i = 1; i < points.Count; i++)
            {
                bounds.Encapsulate(GetPosition(points[i]));
            }

            return bounds;
        }

        private bool CheckHit(Ray ray, Vector3 from, Vector3 to, out Vector3 hitPoint)
        {
            float length = Vector3.Magnitude(to - from);

            // get the points where these infinite lines are the closest
            Vector3 closestPoint = default;
            // Takes the closest points between the ray line and the segment line. A hit needs them
            // to be less than twice Width apart, and the hit must be closer than the segment
            // length to both ends. Example: for a segment of length 2, a point 2.5 from one end
            // fails.
            return Math3d.ClosestPointsOnTwoLines(out closestPoint, out hitPoint, ray.origin, ray.direction,
                from, to - from) &&
                   Vector3.Distance(closestPoint, hitPoint) < Width * 2f &&
                   Vector3.Distance(from, hitPoint) < length &&
                   Vector3.Distance(to, hitPoint) < length;
        }
    }
}
