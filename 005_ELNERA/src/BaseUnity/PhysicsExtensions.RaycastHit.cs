/*
 * Adds component lookup and triangle geometry access to 3D raycast hits. GetMeshData copies the
 * vertex, normal and index arrays from the hit object's MeshFilter. GetTriangle then uses the
 * hit's triangle index to pick the three corners, optionally moves them to world space, and
 * computes a face normal from them.
 */
using UnityEngine;

namespace ELNERA.BaseUnity {
  public static class RaycastHitExtensions {
    /// <summary>
    /// A shared three-element buffer whose size fits GetTriangle's outVerts argument.
    /// </summary>
    public static readonly Vector3[] ThreeVertsArray = new Vector3[3];

    public static T GetComponent<T>(this RaycastHit hit) where T : Component {
      return hit.transform.GetComponent<T>();
    }

    public static bool TryGetComponent<T>(this RaycastHit hit, out T result) {
      return hit.transform.TryGetComponent(out result);
    }

    public static bool GetMeshData(this RaycastHit hit, out Vector3[] vertices, out Vector3[] normals, out int[] tris) {
      // Reads the MeshFilter on the transform that was hit, and uses its shared mesh rather than
      // an instance copy.
      var filter = hit.transform.GetComponent<MeshFilter>();
      if (filter != null) {
        Mesh meshData = filter.sharedMesh;
        vertices = meshData.vertices;
        tris = meshData.triangles;
        normals = meshData.normals;

        return true;
      }

      vertices = null;
      tris = null;
      normals = null;
      return false;
    }

    private static Vector3 GetVertex(this RaycastHit hit, Vector3[] verts, int[] tris, int vIndex, Space space) {
      // Each triangle uses three consecutive entries in the index array, so triangle 5 with corner
      // 2 reads tris[17].
      Vector3 vertex = verts[tris[hit.triangleIndex * 3 + vIndex]];

      if (space == Space.World) {
        vertex = hit.transform.TransformPoint(vertex);
      }

      return vertex;
    }

    public static bool GetTriangle(
      this RaycastHit hit,
      Vector3[] outVerts,
      out Vector3 normal,
      out Vector3[] vertices,
      out Vector3[] normals,
      out int[] triangles,
      Space space = Space.Self) {
      // Fails early, with a zero normal, when the hit object has no MeshFilter.
      if (hit.GetMeshData(out vertices, out normals, out triangles)) {
        for (int i = 0; i < outVerts.Length; i++) {
          outVerts[i] = hit.GetVertex(vertices, triangles, i, space);
        }

        // outVerts must hold at least three elements, because these reads assume a full triangle.
        var a = outVerts[0];
        var b = outVerts[1];
        var c = outVerts[2];

        // The normal's length depends on the triangle's size because it is not normalized, and its
        // sign follows the triangle's winding order.
        normal = Vector3.Cross(b - a, c - b);
        return true;
      }

      normal = Vector3.zero;
      return false;
    }
  }
}
