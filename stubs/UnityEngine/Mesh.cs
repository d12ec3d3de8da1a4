// Stand-in for UnityEngine.Mesh and MeshFilter: a mesh keeps its vertices, triangles, normals, uvs
// and colours, and works out its bounds and normals with real math; MeshFilter.mesh gives the
// filter its own copy on first read, as Unity does.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private int[][] _subMeshes = { new int[0] };

        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Vector4[] tangents { get; set; } = new Vector4[0];
        public Bounds bounds { get; set; }
        public bool isReadable => true;

        public Vector3[] vertices
        {
            get => (Vector3[])_vertices.Clone();
            set => _vertices = (Vector3[])value.Clone();
        }

        public int vertexCount => _vertices.Length;

        public int[] triangles
        {
            get => _subMeshes.SelectMany(t => t).ToArray();
            set => _subMeshes = new[] { (int[])value.Clone() };
        }

        public int subMeshCount
        {
            get => _subMeshes.Length;
            set
            {
                var old = _subMeshes;
                _subMeshes = new int[value][];
                for (int i = 0; i < value; i++) _subMeshes[i] = i < old.Length ? old[i] : new int[0];
            }
        }

        public int[] GetTriangles(int submesh) => (int[])_subMeshes[submesh].Clone();

        public void SetTriangles(int[] triangles, int submesh)
        {
            if (submesh >= _subMeshes.Length) subMeshCount = submesh + 1;
            _subMeshes[submesh] = (int[])triangles.Clone();
        }

        public void SetTriangles(List<int> triangles, int submesh) => SetTriangles(triangles.ToArray(), submesh);
        public void SetVertices(List<Vector3> vertices) => this.vertices = vertices.ToArray();
        public void SetNormals(List<Vector3> normals) => this.normals = normals.ToArray();
        public void SetUVs(int channel, List<Vector2> uvs) { if (channel == 0) uv = uvs.ToArray(); }
        public void SetColors(List<Color> colors) => this.colors = colors.ToArray();

        public void Clear()
        {
            _vertices = new Vector3[0];
            _subMeshes = new[] { new int[0] };
            normals = new Vector3[0];
            uv = new Vector2[0];
            colors = new Color[0];
            tangents = new Vector4[0];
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

        public void RecalculateTangents() { tangents = new Vector4[_vertices.Length]; }
        public void UploadMeshData(bool markNoLongerReadable) { }

        internal Mesh Copy()
        {
            var copy = new Mesh { name = name + " Instance" };
            copy._vertices = (Vector3[])_vertices.Clone();
            copy._subMeshes = _subMeshes.Select(t => (int[])t.Clone()).ToArray();
            copy.normals = (Vector3[])normals.Clone();
            copy.uv = (Vector2[])uv.Clone();
            copy.colors = (Color[])colors.Clone();
            copy.tangents = (Vector4[])tangents.Clone();
            copy.bounds = bounds;
            return copy;
        }
    }

    public partial class MeshFilter : Component
    {
        private Mesh _mesh;
        private bool _instanced;

        public Mesh sharedMesh
        {
            get => _mesh;
            set { _mesh = value; _instanced = false; }
        }

        public Mesh mesh
        {
            get
            {
                if (!_instanced && _mesh != null)
                {
                    _mesh = _mesh.Copy();
                    _instanced = true;
                }
                return _mesh;
            }
            set => sharedMesh = value;
        }
    }
}
