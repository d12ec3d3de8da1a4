using UnityEngine;

namespace ELNERA.BaseUnity
{
    /// <summary>Geometry helpers on points and lines.</summary>
    public static class Math3d
    {
        /// <summary>The point of the segment from start to end that is nearest to the point.</summary>
        public static Vector3 ProjectPointOnLineSegment(Vector3 start, Vector3 end, Vector3 point)
        {
            var segment = end - start;
            var lengthSquared = segment.sqrMagnitude;
            if (lengthSquared == 0f) return start;
            var t = Mathf.Clamp01(Vector3.Dot(point - start, segment) / lengthSquared);
            return start + segment * t;
        }

        /// <summary>
        /// The two points, one on each infinite line (a point and a direction), that are nearest to
        /// each other. False, with both points at zero, for parallel lines.
        /// </summary>
        public static bool ClosestPointsOnTwoLines(out Vector3 closestPointLine1, out Vector3 closestPointLine2,
            Vector3 linePoint1, Vector3 lineVec1, Vector3 linePoint2, Vector3 lineVec2)
        {
            closestPointLine1 = Vector3.zero;
            closestPointLine2 = Vector3.zero;

            var a = Vector3.Dot(lineVec1, lineVec1);
            var b = Vector3.Dot(lineVec1, lineVec2);
            var e = Vector3.Dot(lineVec2, lineVec2);
            var d = a * e - b * b;
            if (Mathf.Abs(d) < 1e-9f) return false;

            var r = linePoint1 - linePoint2;
            var c = Vector3.Dot(lineVec1, r);
            var f = Vector3.Dot(lineVec2, r);
            closestPointLine1 = linePoint1 + lineVec1 * ((b * f - c * e) / d);
            closestPointLine2 = linePoint2 + lineVec2 * ((a * f - c * b) / d);
            return true;
        }
    }
}
