using UnityEngine;

namespace ELNERA.XRProjBase
{
    public static class RuntimePivotExtensions
    {
        /// <summary>
        /// Offsets are in the transform's local frame. Children are detached and then reattached so
        /// that they keep their world pose.
        /// </summary>
        public static void AdjustPivot(this Transform transform, Vector3 posOffset, Quaternion rotOffset)
        {
            // Temporarily save the children of this gameObject as an array
            Transform[] children = new Transform[transform.childCount];
                    
            // Save global transformation
            Matrix4x4 transformationMatrix = transform.localToWorldMatrix;
                    
            for (int i = 0; i < children.Length; i++)
            {
                // Detaching removes the first child and shifts the rest down, so index 0 is always
                // the next child.
                children[i] = transform.GetChild(0);
                children[i].parent = null;
            }

            // Modify pivot
            transform.position = transformationMatrix.MultiplyPoint(posOffset);
            transform.rotation = transformationMatrix.rotation * rotOffset;

            // Reapply children with the new transform.position (but the same global positions)
            for (int i = 0; i < children.Length; i++)
                children[i].parent = transform;
        }
        
        /// <summary>
        /// Vertices move by the inverse of the pivot displacement, so they stay in place in world
        /// space. Example: pivot moved +1 in x, vertex (1,0,0) becomes (0,0,0).
        /// </summary>
        public static void AdjustPivot(this Mesh mesh, Vector3 posOffset, Quaternion rotOffset)
        {
            // Save global transformation
            Matrix4x4 displacement = Matrix4x4.TRS(posOffset, rotOffset, Vector3.one);
            Matrix4x4 transformationMatrix = displacement.inverse;

            // Retrieve the mesh copy and it's vertices
            Vector3[] vertices = mesh.vertices;
            Vector3[] normals = mesh.normals;
                    
            for(int i = 0; i < vertices.Length; i++)
            {
                // Modify vertices
                vertices[i] = transformationMatrix.MultiplyPoint(vertices[i]);
                // MultiplyVector ignores translation, so normals are only rotated.
                if (i < normals.Length)
                    normals[i] = transformationMatrix.MultiplyVector(normals[i]);
            }
                    
            // Apply new mesh
            mesh.vertices = vertices;
            mesh.normals = normals;
            // Tangents and bounds depend on the changed vertices and normals.
            mesh.RecalculateTangents();
            mesh.RecalculateBounds();
        }
    }
}
