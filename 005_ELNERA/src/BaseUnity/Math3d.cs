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
    }
}
