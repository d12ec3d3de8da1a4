// Stand-in for Triangle.NET's geometry (TriangleNet.Geometry): a polygon of vertices and outline
// segments, and its triangulation by ear clipping (a simple polygon, no holes, no added points).
using System.Collections.Generic;
using TriangleNet.Meshing;
using TriangleNet.Topology;

namespace TriangleNet.Geometry
{
    public class Vertex
    {
        public double X { get; }
        public double Y { get; }

        public Vertex(double x, double y)
        {
            X = x;
            Y = y;
        }
    }

    public class Segment
    {
        public Vertex P0 { get; }
        public Vertex P1 { get; }

        public Segment(Vertex p0, Vertex p1)
        {
            P0 = p0;
            P1 = p1;
        }
    }

    public interface IPolygon
    {
        List<Vertex> Points { get; }
        List<Segment> Segments { get; }
    }

    public class Polygon : IPolygon
    {
        public List<Vertex> Points { get; } = new List<Vertex>();
        public List<Segment> Segments { get; } = new List<Segment>();

        public void Add(Vertex vertex) => Points.Add(vertex);
        public void Add(Segment segment) => Segments.Add(segment);
    }

    public static class ExtensionMethods
    {
        /// <summary>
        /// Triangles of the outline given by the polygon's points in order, each counter-clockwise.
        /// Fewer than three points give no triangle.
        /// </summary>
        public static IMesh Triangulate(this IPolygon polygon)
        {
            var mesh = new TriangleNet.Mesh();
            // The outline is the Points list in its order, and Segments are ignored, whereas
            // Triangle.NET's Delaunay triangulation takes the points as a set, bounded by the
            // segments if there are any and otherwise by the convex hull.
            var ring = new List<Vertex>(polygon.Points);
            if (ring.Count < 3)
            {
                return mesh;
            }

            if (SignedArea(ring) < 0)
            {
                ring.Reverse();
            }

            var guard = ring.Count * ring.Count;
            while (ring.Count > 3 && guard-- > 0)
            {
                for (var i = 0; i < ring.Count; i++)
                {
                    var a = ring[(i + ring.Count - 1) % ring.Count];
                    var b = ring[i];
                    var c = ring[(i + 1) % ring.Count];
                    if (IsEar(ring, a, b, c))
                    {
                        mesh.Triangles.Add(new Triangle(a, b, c));
                        ring.RemoveAt(i);
                        break;
                    }
                }
            }

            if (ring.Count == 3)
            {
                mesh.Triangles.Add(new Triangle(ring[0], ring[1], ring[2]));
            }

            return mesh;
        }

        private static double SignedArea(List<Vertex> ring)
        {
            var area = 0.0;
            for (var i = 0; i < ring.Count; i++)
            {
                var p = ring[i];
                var q = ring[(i + 1) % ring.Count];
                area += p.X * q.Y - q.X * p.Y;
            }

            return area / 2;
        }

        private static double Cross(Vertex a, Vertex b, Vertex c) => (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);

        /// <summary>
        /// A convex corner whose triangle holds no other point of the ring.
        /// </summary>
        private static bool IsEar(List<Vertex> ring, Vertex a, Vertex b, Vertex c)
        {
            if (Cross(a, b, c) <= 0)
            {
                return false;
            }

            foreach (var p in ring)
            {
                if (p == a || p == b || p == c)
                {
                    continue;
                }

                if (Cross(a, b, p) >= 0 && Cross(b, c, p) >= 0 && Cross(c, a, p) >= 0)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
