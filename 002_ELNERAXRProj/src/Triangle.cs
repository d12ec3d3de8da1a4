/*
 * A world-space mesh triangle with a face normal, used as a selection element in hash sets. Center
 * is the centroid, the point PivotEditor averages.
 */
using UnityEngine;

namespace ELNERA.XRProj
{
    public struct Triangle
    {
        public Vector3 V1;
        public Vector3 V2;
        public Vector3 V3;
        public Vector3 Normal;

        public Vector3 Center => (V1 + V2 + V3) / 3f;

        public Triangle(Vector3 v1, Vector3 v2, Vector3 v3, Vector3 normal)
        {
            V1 = v1;
            V2 = v2;
            V3 = v3;
            Normal = normal;
        }

        /// <summary>
        /// Exact comparison of the three corners in order, ignoring Normal, so the same corners
        /// listed in a rotated order do not match.
        /// </summary>
        public bool Equals(Triangle other)
        {
            return V1.Equals(other.V1) && V2.Equals(other.V2) && V3.Equals(other.V3);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            return obj is Triangle && Equals((Triangle)obj);
        }

        /// <summary>
        /// Combines the corner hashes in order with multiplier 397 and xor, in step with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = V1.GetHashCode();
                hashCode = (hashCode * 397) ^ V2.GetHashCode();
                hashCode = (hashCode * 397) ^ V3.GetHashCode();
                return hashCode;
            }
        }
    }
}
