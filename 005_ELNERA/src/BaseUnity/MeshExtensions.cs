using UnityEngine;

namespace ELNERA.BaseUnity
{
    public static class MeshExtensions
    {
        /// <summary>
        /// Moves every vertex along its normal by the extrusion, on a copy of the mesh unless
        /// cloneMesh is off, in which case the mesh itself is changed and returned.
        /// </summary>
        public static Mesh CreateNormalExtrudedMesh(this Mesh mesh, float extrusion, bool cloneMesh = true)
        {
            var target = cloneMesh ? Object.Instantiate(mesh) : mesh;
            var vertices = target.vertices;
            var normals = target.normals;
            for (int i = 0; i < vertices.Length && i < normals.Length; i++)
                vertices[i] += normals[i] * extrusion;
            target.vertices = vertices;
            target.RecalculateBounds();
            return target;
        }
    }
}
