// Stand-in for UnityEngine.Mesh and MeshFilter: a mesh keeps its vertices, triangles, normals, uvs
// and colours, and works out its bounds and normals with real math; a MeshFilter holds its mesh.
using System.Linq;

namespace UnityEngine
{
    public partial class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private int[] _triangles = new int[0];

        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Bounds bounds { get; set; }

        public Vector3[] vertices
        {
            get => (Vector3[])_vertices.Clone();
            set => _vertices = (Vector3[])value.Clone();
        }

        public int[] triangles
        {
            get => (int[])_triangles.Clone();
            set => _triangles = (int[])value.Clone();
        }

        public void Clear()
        {
            _vertices = new Vector3[0];
            _triangles = new int[0];
            normals = new Vector3[0];
            uv = new Vector2[0];
            colors = new Color[0];
            bounds = default;
        }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0) { bounds = default; return; }
            var b = new Bounds(_vertices[0], Vector3.zero);
            foreach (var v in _vertices) b.Encapsulate(v);
            bounds = b;
        }

        /// <summary>Each vertex normal is the normalised sum of its triangles' face normals.</summary>
        public void RecalculateNormals()
        {
            var result = new Vector3[_vertices.Length];
            var tris = triangles;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                var a = _vertices[tris[i]];
                var face = Vector3.Cross(_vertices[tris[i + 1]] - a, _vertices[tris[i + 2]] - a);
                result[tris[i]] += face;
                result[tris[i + 1]] += face;
                result[tris[i + 2]] += face;
            }
            normals = result.Select(n => n.normalized).ToArray();
        }

        /// <summary>Tangents only serve normal-mapped drawing, which does not happen here.</summary>
        public void RecalculateTangents() { }

        /// <summary>Reordering for the GPU's vertex cache changes nothing the program reads.</summary>
        public void Optimize() { }
    }

    public partial class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }
}
