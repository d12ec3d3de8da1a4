/*
 * A mesh edge with world-space endpoints and an associated normal, used as a selection element
 * that can be stored in hash sets.
 */
using UnityEngine;

namespace ELNERA.XRProj
{
    public struct Edge
    {
        public Vector3 Start;
        public Vector3 End;
        public Vector3 Normal;

        public Vector3 Direction => End - Start;

        public Vector3 Center => (Start + End) / 2f;

        public Edge(Vector3 start, Vector3 end, Vector3 normal)
        {
            Start = start;
            End = end;
            Normal = normal;
        }

        /// <summary>
        /// Compares only Start and End, exactly and in order, and ignores Normal. As a result, (A,
        /// B) and (B, A) count as different edges.
        /// </summary>
        public bool Equals(Edge other)
        {
            return Start.Equals(other.Start) && End.Equals(other.End);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            return obj is Edge && Equals((Edge) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Combines the two endpoint hashes with the same multiplier-and-xor pattern used
                // by Triangle, consistent with Equals ignoring Normal.
                return (Start.GetHashCode() * 397) ^ End.GetHashCode();
            }
        }
    }
}
