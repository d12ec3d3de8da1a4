// Stand-in for Triangle.NET's topology (TriangleNet.Topology): a triangle of the mesh and its corners.
using TriangleNet.Geometry;

namespace TriangleNet.Topology
{
    public class Triangle
    {
        private readonly Vertex[] _vertices;

        public Triangle(Vertex a, Vertex b, Vertex c)
        {
            _vertices = new[] { a, b, c };
        }

        public Vertex GetVertex(int index) => _vertices[index];
    }
}
