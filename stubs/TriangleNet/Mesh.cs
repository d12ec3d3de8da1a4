// Stand-in for Triangle.NET's mesh (TriangleNet.Mesh, TriangleNet.Meshing.IMesh): the triangles
// of a triangulation.
using System.Collections.Generic;
using TriangleNet.Topology;

namespace TriangleNet.Meshing
{
    public interface IMesh
    {
        ICollection<Triangle> Triangles { get; }
    }
}

namespace TriangleNet
{
    public class Mesh : Meshing.IMesh
    {
        public ICollection<Triangle> Triangles { get; } = new List<Triangle>();
    }
}
