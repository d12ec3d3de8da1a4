using UnityEngine;

namespace ELNERA.BaseUnity
{
    public static class MeshBoundsExtensions
    {
        /// <summary>
        /// The box around every mesh vertex under the transform (itself included), in world space
        /// or in the transform's own space. Without meshes: an empty box at the transform's position
        /// (world) or origin (self).
        /// </summary>
        public static Bounds CalculatePreciseMeshBounds(this Transform transform, Space space = Space.World)
        {
            Bounds bounds = default;
            var found = false;
            foreach (var filter in transform.GetComponentsInChildren<MeshFilter>())
            {
                var mesh = filter.sharedMesh;
                if (mesh == null)
                {
                    continue;
                }

                foreach (var vertex in mesh.vertices)
                {
                    var point = filter.transform.TransformPoint(vertex);
                    if (space == Space.Self)
                    {
                        point = transform.InverseTransformPoint(point);
                    }

                    if (!found)
                    {
                        bounds = new Bounds(point, Vector3.zero);
                        found = true;
                    }
                    else
                    {
                        bounds.Encapsulate(point);
                    }
                }
            }

            if (!found)
            {
                bounds = new Bounds(space == Space.World ? transform.position : Vector3.zero, Vector3.zero);
            }

            return bounds;
        }
    }
}
