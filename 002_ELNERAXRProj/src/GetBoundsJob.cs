using Unity.Collections;
using Unity.Jobs;
using UnityEngine;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Calculates a world <see cref="Bounds"/> modified to a normalized view projection.
    /// </summary>
    public struct GetBoundsJob : IJobParallelFor
    {
        /// <summary>
        /// Each bounds reads a different slice of the shared vertex array, so the parallel-for
        /// index check is turned off for this field.
        /// </summary>
        [NativeDisableParallelForRestriction]
        public NativeArray<Vector3> VerticesArray;
        /// <summary>
        /// VertexIndices, VertexLengths, ModelMatricesArray and BoundsArray share one index per
        /// bounds.
        /// </summary>
        public NativeArray<int> VertexIndices; // index of each bounds' vertices in VerticesArray
        public NativeArray<int> VertexLengths; // number of vertices in each bounds
        public NativeArray<Matrix4x4> ModelMatricesArray;

        public Matrix4x4 View;
        public Matrix4x4 Projection;

        public NativeArray<Bounds> BoundsArray; // output

        private Vector3 TransformVertex(in Vector3 vertex, in Matrix4x4 model)
        {
            // Order matters: the vertex goes through model, then view, then projection.
            var modelViewProjection = Projection * View * model;
            var projected = modelViewProjection.MultiplyPoint(vertex);

            // Normalize to [0, 1] instead of [-1, 1]
            var normalized = new Vector3(projected.x + 1, projected.y + 1, projected.z + 1) / 2f;
            return normalized;
        }

        public void Execute(int index)
        {
            var verticesIndex = VertexIndices[index];
            var verteciesLength = VertexLengths[index];

            // Min and max vertices in projected space
            var max = TransformVertex(VerticesArray[verticesIndex], ModelMatricesArray[index]);
            // Seeding min and max with the first vertex means each bounds needs at least one
            // vertex, or this reads a neighbouring slice.
            var min = max;

            // Start from 1 - first vertex is max already
            for (var i = verticesIndex + 1; i < verticesIndex + verteciesLength; i++)
            {
                var projected = TransformVertex(VerticesArray[i], ModelMatricesArray[index]);

                if (projected.x < min.x) min.x = projected.x;
                if (projected.y < min.y) min.y = projected.y;
                if (projected.z < min.z) min.z = projected.z;

                if (projected.x > max.x) max.x = projected.x;
                if (projected.y > max.y) max.y = projected.y;
                if (projected.z > max.z) max.z = projected.z;
            }

            // Example: min (0.2, 0.1, 0.5) and max (0.6, 0.5, 0.9) give centre (0.4, 0.3, 0.7) and
            // size (0.4, 0.4, 0.4).
            BoundsArray[index] = new Bounds((min + max) / 2f, max - min);
        }
    }
}
