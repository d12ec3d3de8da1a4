/*
 * Builds a flat mesh and a matching mesh collider from an ordered list of outline points,
 * triangulated with Triangle.NET in the XY plane. InsertPoint, RemovePoint, SetPoints, Reset and
 * deserialization rebuild the mesh. AddPoint and EditPoint only change the list and need a later
 * UpdateMesh call. Each rebuild marks the collider dirty, and Update then reassigns the collider
 * mesh over the following frames. The component also runs in edit mode and rebuilds when the
 * inspector validates it.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;
using TriangleNet.Geometry;
using TriangleNet.Topology;
using ExtensionMethods = TriangleNet.Geometry.ExtensionMethods;
using Vertex = TriangleNet.Geometry.Vertex;
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.XRSerializer;

namespace ELNERA.XRProjBase {
	[ExecuteInEditMode]
	[RequireComponent(typeof(MeshFilter))]
	[RequireComponent(typeof(MeshRenderer))]
	[LibraryId("Polygon")]
	[DefaultFolder("Polygons")]
	/// <summary>
	/// This class define a plane object from a set of 3D points.
	/// </summary>
	public class PolygonModel : LibraryObject, IPropertiesSerializationCallbacks {
		[SerializeField]
		private List<Vector3> _points = new List<Vector3>();

		private MeshFilter _filter;
		private MeshCollider _collider;

		private bool _colliderIsDirty = false;

		public IReadOnlyList<Vector3> Points => _points;

		public int PointCount => Points.Count;

		private void Awake() {
			_filter = GetComponent<MeshFilter>();
			_filter.sharedMesh = new Mesh() {
				name = "Polygon", hideFlags = HideFlags.HideAndDontSave
			};

			// The collider and the filter share one mesh instance, created here with flags that
			// hide it and keep it from being saved.
			_collider = gameObject.GetOrCreateComponent<MeshCollider>();
			_collider.sharedMesh = _filter.sharedMesh;

			if (_points.IsNullOrEmpty()) {
				AddDefaultPoints();
			}

			UpdateMesh();
		}

		private void Update() {
			UpdateColliderMesh();
		}

		private void UpdateColliderMesh() {
			if (_colliderIsDirty) {
				// The collider mesh is reassigned in two frames: the first sets it to null and the
				// second sets it back, and only then is the dirty flag cleared, so the collider is
				// rebuilt from the updated mesh.
				bool isNull = _collider.sharedMesh == null;
				_collider.sharedMesh = isNull ? _filter.sharedMesh : null;
				if (isNull) {
					_colliderIsDirty = false;
				}
			}
		}

		private void OnValidate() {
			if (_filter != null) {
				UpdateMesh();
			}
		}

		#region Points Management

		public void AddPoint(Vector3 point) {
			_points.Add(point);
		}

		public void EditPoint(int index, Vector3 newPos) {
			_points[index] = newPos;
		}

		public void RemovePoint(int index) {
			_points.RemoveAt(index);
			UpdateMesh();
		}

		#endregion

		public void UpdateMesh() {
			if (!gameObject.activeInHierarchy) {
				return;
			}

			// Fewer than three points cannot form a triangle, so the mesh is emptied instead.
			if (_points.Count < 3) {
				_filter.sharedMesh.Clear();
				return;
			}

			var mesh = _filter.sharedMesh;
			TriangulationUtils.Triangulate(_points, out var indices, out var verticies);

			mesh.Clear();
			mesh.vertices = verticies.ToArray();
			mesh.triangles = indices.ToArray();

			var minX = verticies.Min(v => v.x);
			var minY = verticies.Min(v => v.y);
			var maxX = verticies.Max(v => v.x);
			var maxY = verticies.Max(v => v.y);
			var width = maxX - minX;
			var height = maxY - minY;
			// UVs are scaled by the shorter side and centered along the longer one. For width 2
			// and height 1 the scale is 1, u runs from -0.5 to 1.5 and v runs from 0 to 1.
			var scale = Mathf.Min(width, height);
			var uvs = new Vector2[mesh.vertices.Length];
			for (var i = 0; i < uvs.Length; i++) {
				var v = verticies[i];
				uvs[i] = new Vector2((v.x - minX) / scale - (width / scale - 1) / 2,
					(v.y - minY) / scale - (height / scale - 1) / 2);
			}

			mesh.uv = uvs;

			mesh.RecalculateNormals();
			mesh.Optimize();
			MarkColliderDirty();
		}

		private void MarkColliderDirty() {
			_colliderIsDirty = true;
		}

		public void InsertPoint(int index, Vector3 point) {
			_points.Insert(index, point);
			UpdateMesh();
		}

		public void SetPoints(IEnumerable<Vector3> points) {
			_points.Clear();
			_points.AddRange(points);
			UpdateMesh();
		}

		private void Reset() {
			_points.Clear();
			AddDefaultPoints();
			UpdateMesh();
		}

		private void AddDefaultPoints() {
			// Add default square
			_points.Add(new Vector3(-0.5f, -0.5f));
			_points.Add(new Vector3(-0.5f, 0.5f));
			_points.Add(new Vector3(0.5f, 0.5f));
			_points.Add(new Vector3(0.5f, -0.5f));
		}

		public void BeforeSerialize() { }

		public void AfterDeserialize() {
			if (!gameObject.activeInHierarchy) {
				return;
			}

			UpdateMesh();
		}
	}

	public class TriangulationUtils {
		public static void Triangulate(List<Vector3> points, out List<int> outIndices, out List<Vector3> outVertices) {
			outVertices = new List<Vector3>();
			outIndices = new List<int>();

			Polygon polygon = new Polygon();

			// Each point becomes a vertex plus a segment to the next point, and the last point
			// wraps to the first, so the outline is closed.
			for (int i = 0; i < points.Count; i++) {
				var v1Current = points[i];
				var vertex1 = GetVertex(v1Current);
				polygon.Add(vertex1);

				int j = i + 1;
				if (j >= points.Count) {
					j = 0;
				}

				var v1Next = points[j];
				var vertex2 = GetVertex(v1Next);

				polygon.Add(new Segment(vertex1, vertex2));
			}

			foreach (var tri in ExtensionMethods.Triangulate(polygon).Triangles) {
				// Each triangle's vertices are read in reverse of the library's order, and every
				// triangle gets three new vertices that it does not share.
				for (int i = 2; i >= 0; i--) {
					outIndices.Add(outVertices.Count);
					var vertex = tri.GetVertex(i);
					// Triangulated vertices are mapped back to the nearest input point, which
					// restores the z coordinate lost by the 2D triangulation.
					outVertices.Add(GetClosestPoint(vertex, points));
				}
			}
		}

		#region Utils

		private static Vertex GetVertex(Vector2 vertex) {
			return new Vertex(vertex.x, vertex.y);
		}

		private static Vector3 GetClosestPoint(Vertex target, List<Vector3> points) {
			// Only x and y are compared, and when distances are equal the earlier point wins.
			var targetVertex = (Vector3) new Vector2((float) target.X, (float) target.Y);
			var closest = points[0];

			for (int i = 1; i < points.Count; i++) {
				var point = points[i];
				if (((Vector2) (targetVertex - point)).sqrMagnitude < ((Vector2) (targetVertex - closest)).sqrMagnitude) {
					closest = point;
				}
			}

			return closest;
		}

		#endregion
	}
}
