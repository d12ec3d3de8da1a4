/*
 * Wraps a child LineRender as a poolable 3D paint stroke. Points arrive one at a time from a
 * position and rotation, or are gathered in buffers and handed to the trail in a single call. The
 * trail's segments can be tested against a collider. OnSpawned empties the buffers and the trail
 * so a reused instance starts blank.
 */
using System.Collections.Generic;
using System.Linq;
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.BaseVR {
	public class Stroke3D : PoolableObject, IPaintObject3D {
		public Vector2 AnimSpeed = new Vector2(0.1f, 0.1f);
		public string TextureProperty = "_MainTex";

		private float _thickness = 0.1f;
		private readonly List<Vector3> _bufferedPoints = new List<Vector3>();
		private readonly List<Vector3> _bufferedNormals = new List<Vector3>();

		public bool Animate;
		public string Id { get; set; }
		public bool InUse { get; set; }
		public LineRender Trail { get; private set; }
		/// <summary>
		/// Enumerable.Last throws on an empty sequence, so this needs at least one point, which
		/// does not hold right after OnSpawned.
		/// </summary>
		public Vector3 LastPoint => Trail.Points.Last();
		private Material Material => Trail.Material;

		public float Thickness {
			get => _thickness;
			set {
				_thickness = value;
				Trail.Width = _thickness;
			}
		}

		public int PointCount => Trail.Points.Count;

		/// <summary>
		/// Thickness, Material, PointCount and every trail call use this cached reference, so they
		/// rely on Awake having run.
		/// </summary>
		private void Awake() => Trail = GetComponentInChildren<LineRender>();

		private void Update() {
			if (!Animate) return;

			var offset = Material.GetTextureOffset(TextureProperty);
			offset += AnimSpeed * Time.deltaTime;
			// Repeat wraps into [0,1), e.g. 1.05 becomes 0.05.
			offset.x = Mathf.Repeat(offset.x, 1); // x-axis bounds
			offset.y = Mathf.Repeat(offset.y, 1); // y-axis bounds

			Material.SetTextureOffset(TextureProperty, offset);
		}

		public override void OnSpawned() {
			base.OnSpawned();
			InUse                 = true;
			_bufferedPoints.Clear();
			_bufferedNormals.Clear();
			Trail.Clear();
		}

		public void SetWorld(Transform world) {
			Trail.SetWorld(world);
		}

		public void AddPoint(Vector3 pos, Quaternion rot) {
			// The rotation's forward axis becomes the point's normal.
			Trail.AddPoint(pos, rot * Vector3.forward);
		}

		public void AddPointsToBuffer(Vector3[] points, Vector3[] normals) {
			_bufferedPoints.AddRange(points);
			_bufferedNormals.AddRange(normals);
		}

		/// <summary>
		/// Buffers keep growing across AddPointsToBuffer calls until OnSpawned clears them.
		/// </summary>
		public void SetToBuffer() {
			if (!InUse) return;

			Trail.SetPoints(_bufferedPoints, _bufferedNormals);
		}

		public void SetColor(Color color) => Trail.Color = color;

		public bool Hit(Collider target) {
			// Each pair of neighbouring points forms a segment, raycast from its start and limited
			// to its length; with fewer than two points this returns false.
			for (var i = 1; i < Trail.Points.Count; i++) {
				var lastPoint  = Trail.Points[i - 1];
				var direction  = Trail.Points[i] - lastPoint;
				var magnitude = direction.magnitude;
				
				if (target.Raycast(new Ray(lastPoint, direction.normalized), out _, magnitude))
					return true;
			}

			return false;
		}

		public void Delete() => Dispose();
	}
}
