using UnityEngine;

namespace ELNERA.BaseUnity
{
    public static class VectorExtensions
    {
        public static Vector2 SetX(this Vector2 v, float x) => new Vector2(x, v.y);
        public static Vector2 SetY(this Vector2 v, float y) => new Vector2(v.x, y);
        public static Vector3 SetX(this Vector3 v, float x) => new Vector3(x, v.y, v.z);
        public static Vector3 SetY(this Vector3 v, float y) => new Vector3(v.x, y, v.z);

        /// <summary>
        /// The vector in the frame whose x axis is the given direction (normalised) and whose y
        /// axis is that direction turned 90 degrees counter-clockwise: (1, 0) along a tangent
        /// (0, 1) gives (0, -1).
        /// </summary>
        public static Vector2 WorldToSpaceDirection(this Vector2 v, Vector2 xAxis)
        {
            var x = xAxis.normalized;
            var y = new Vector2(-x.y, x.x);
            return new Vector2(Vector2.Dot(v, x), Vector2.Dot(v, y));
        }
    }
}
