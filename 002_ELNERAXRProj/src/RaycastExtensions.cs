/*
 * Turns a raycast hit on a mesh into a selectable vertex, edge or triangle in world space. Each
 * method fills a shared three-element buffer with the hit triangle's corners through a library
 * GetTriangle overload. Vertex and edge picking read the corners and mesh arrays in local space,
 * measure against the world hit point using the caller's distance, and convert the result to world
 * space at the end. Normals are averaged over coincident mesh vertices or the neighbouring
 * triangle, so split vertices still give one direction.
 */
using UnityEngine;

using static ELNERA.BaseUnity.RaycastHitExtensions;
using static ELNERA.BaseUnity.MathUtils;

namespace ELNERA.XRProj
{
    public static class RaycastExtensions
    {
        public const float MIN_DISTANCE_TO_ELEMENTS = 0.002f;

        /// <summary>
        /// Every call overwrites this buffer. Results copy its Vector3 values, so returned elements
        /// do not change later.
        /// </summary>
        private static readonly Vector3[] ThreeVertsArray = new Vector3[3];
        
        /// <summary>
        /// Compares per component with Mathf.Approximately, so duplicated mesh vertices that differ
        /// by float noise still match.
        /// </summary>
        private static bool CompareVertex(Vector3 v, Vector3 v2)
        {
            for (var i = 0; i < 3; i++)
            {
                if (!Mathf.Approximately(v[i], v2[i]))
                {
                    return false;
                }
            }

            return true;
        }
        
        public static bool GetVertex(this RaycastHit hit, float minDistance, out Vertex vertex)
        {
            vertex = default;
            var t = hit.transform;
            
            hit.GetTriangle(ThreeVertsArray, out _, out var verts, out var normals, out var indicies, Space.Self);

            var foundVert = false;
            var closestLocalVertex = Vector3.zero;
            // minDistance shrinks to each accepted distance, so the closest corner within range
            // wins.
            foreach (var localVertex in ThreeVertsArray)
            {
                var worldVertex = t.TransformPoint(localVertex);
                var dist = Vector3.Distance(worldVertex, hit.point);
                if (dist < minDistance)
                {
                    foundVert = true;
                    closestLocalVertex = localVertex;
                    minDistance = dist;
                }
            }

            if (!foundVert)
            {
                return false;
            }
            
            var count = 0;
            var normal = Vector3.zero;
            
            // Averages the normals of every mesh vertex at that position. For example, a
            // hard-edged cube corner with three copies along x, y and z gives (1/3,1/3,1/3).
            for (var i = 0; i < verts.Length; i++)
            {
                if (CompareVertex(verts[i], closestLocalVertex))
                {
                    count++;
                    normal += normals[i];
                }
            }

            // TransformVector applies scale and the result is not normalized.
            vertex = new Vertex(t.TransformPoint(closestLocalVertex), t.TransformVector(normal / count));
            return true;
        }
        
        public static bool GetEdge(this RaycastHit hit, float minDistance, out Edge result)
        {
            // Wraps 3 back to 0, so the edges checked are 0-1, 1-2 and 2-0.
            int GetIndex(int index)
            {
                return index % 3;
            }

            hit.GetTriangle(ThreeVertsArray, out var normal, out var verts, out _, out var indicies, Space.Self);

            var foundEdge = false;
            var edge = result = default;
            for (var i = 0; i < ThreeVertsArray.Length; i++)
            {
                var v = ThreeVertsArray[i];
                var v2 = ThreeVertsArray[GetIndex(i + 1)];
                var dist = DistanceToLine(hit.point, hit.transform.TransformPoint(v), hit.transform.TransformPoint(v2));
                // Because the test uses <=, a later edge at an equal distance replaces an earlier
                // one.
                if (dist <= minDistance)
                {
                    minDistance = dist;
                    // The edge stays in local space so it can be compared with the mesh vertex
                    // arrays below.
                    edge = new Edge(v, v2, normal);
                    foundEdge = true;
                }
            }

            if (!foundEdge)
            {
                return false;
            }

            // Walks the index buffer one triangle (three indices) at a time, looking for a
            // triangle that shares the picked edge.
            for (var i = 0; i < indicies.Length; i += 3)
            {
                for (var j = 0; j < 3; j++)
                {
                    var startOfTriangle = i;
                    var index = indicies[startOfTriangle + j];
                    var index2 = indicies[startOfTriangle + (j + 1) % 3];
                    var curVert = verts[index];
                    var nextNext = verts[index2];
                    // hit.triangleIndex * 3 is the hit triangle's first index. Because && binds
                    // tighter than ||, that exclusion limits only the same-direction match, not
                    // the reversed one.
                    if ((startOfTriangle != hit.triangleIndex * 3 && CompareVertex(curVert, edge.Start) &&
                         CompareVertex(nextNext, edge.End)) || 
                        CompareVertex(curVert, edge.End) && CompareVertex(nextNext, edge.Start))
                    {
                        // This cross product is not normalized, so its length scales with the
                        // neighbour triangle's size.
                        var nor = Vector3.Cross(verts[indicies[startOfTriangle + 1]] - verts[indicies[startOfTriangle]],
                            verts[indicies[startOfTriangle + 2]] - verts[indicies[startOfTriangle + 1]]);
                        
                        edge.Normal = (edge.Normal + nor) / 2f;
                        ConvertEdgeToWorld();
                        result = edge;
                        return true;
                    }
                }
            }
            
            // When no neighbour is found, the normal is the hit triangle's normal alone.
            ConvertEdgeToWorld();
            result = edge;
            return true;
            
            // As a local function it captures edge, so the conversion applies to the value that is
            // then copied to result.
            void ConvertEdgeToWorld()
            {
                var t = hit.transform;
                edge.Start = t.TransformPoint(edge.Start);
                edge.End = t.TransformPoint(edge.End);
                edge.Normal = t.TransformVector(edge.Normal);
            }
        }
        
        public static bool GetTriangle(this RaycastHit hit, out Triangle tri)
        {
            // Asks for world-space corners directly, and returns false with a default triangle
            // when the underlying lookup fails.
            var result = hit.GetTriangle(ThreeVertsArray, out var normal, out _, out _, out _, Space.World);
            tri = result ? new Triangle(ThreeVertsArray[0], ThreeVertsArray[1],
                ThreeVertsArray[2], normal) : default;
            return result;
        }
    }
}
