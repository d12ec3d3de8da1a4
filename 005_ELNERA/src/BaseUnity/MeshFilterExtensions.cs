/*
 * Computes a tight axis-aligned box around a mesh filter's shared mesh by transforming every
 * vertex to world space and keeping per-axis minimum and maximum values. The box can then be
 * re-expressed in another space: the Transform overload builds a delegate from that transform's
 * InverseTransformPoint and passes it to the delegate overload, which applies it after the world
 * transform.
 */
using UnityEngine;

namespace ELNERA.BaseUnity {
  public static class MeshFilterExtensions {
    public static Bounds GetPreciseBounds(this MeshFilter filter, Transform relativeTo = null) {
      // Stays null when no transform is given, so the box is returned in world space.
      TransformVertexFunc func = null;

      if (relativeTo != null)
        func = relativeTo.InverseTransformPoint;

      return filter.GetPreciseBounds(func);
    }

    public static Bounds GetPreciseBounds(this MeshFilter filter, TransformVertexFunc transformVertex) {
      // Each vertex goes from mesh-local to world space first, then through the optional extra
      // mapping.
      Vector3 TransformVertex(Vector3 vertex) {
        vertex = filter.transform.TransformPoint(vertex);
        if (transformVertex != null) {
          vertex = transformVertex(vertex);
        }

        return vertex;
      }

      // The mesh needs at least one vertex, because the first vertex seeds both min and max before
      // the loop starts.
      Vector3[] vertices = filter.sharedMesh.vertices;
      Vector3 max = TransformVertex(vertices[0]);
      Vector3 min = max;

      for (int i = 1; i < vertices.Length; i++) {
        Vector3 vertex = TransformVertex(vertices[i]);

        if (vertex.x < min.x) {
          min.x = vertex.x;
        }

        if (vertex.y < min.y) {
          min.y = vertex.y;
        }

        if (vertex.z < min.z) {
          min.z = vertex.z;
        }

        if (vertex.x > max.x) {
          max.x = vertex.x;
        }

        if (vertex.y > max.y) {
          max.y = vertex.y;
        }

        if (vertex.z > max.z) {
          max.z = vertex.z;
        }
      }

      // The center is the midpoint and the size is the full extent: world x spanning -1 to 3 gives
      // center x 1 and size x 4.
      return new Bounds((min + max) / 2.0f, max - min);
    }
  }
}
