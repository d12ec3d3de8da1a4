/*
 * A world-space mesh vertex with a normal, used as a selection element.
 */
using UnityEngine;

namespace ELNERA.XRProj
{
    public struct Vertex
    {
        public Vector3 Pos;
        public Vector3 Normal;

        public Vertex(Vector3 pos, Vector3 normal)
        {
            Pos = pos;
            Normal = normal;
        }

        /// <summary>
        /// Equality and hashing use only Pos, so two vertices at the same exact position with
        /// different normals count as one entry in a hash set.
        /// </summary>
        public bool Equals(Vertex other)
        {
            return Pos.Equals(other.Pos);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            return obj is Vertex && Equals((Vertex)obj);
        }

        public override int GetHashCode()
        {
            return Pos.GetHashCode();
        }
    }
}
