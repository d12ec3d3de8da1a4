/*
 * Collects immediate-mode gizmos submitted during a frame and draws them with GL after eligible
 * cameras render. A single hidden, persistent instance is created automatically at startup. Its
 * Update clears the static list, scripts add gizmos through the static Draw methods, and the
 * pipeline's end-camera callback draws the list. The early execution order runs the clear before
 * most scripts' Update, so gizmos added there last until rendering.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Scripting;
namespace ELNERA.XRProj
{
    [Preserve]
    [DefaultExecutionOrder(-500)]
	public sealed class XRGizmos : MonoBehaviour
	{
		/// <summary>
		/// Shared across cameras: every camera drawn in a frame sees the same list until the next
		/// Update clears it.
		/// </summary>
		private static readonly List<IXRGizmo> Gizmos = new List<IXRGizmo>();
		private static Material _material;

		private const string MAIN_CAMERA = "MainCamera";
		private const float DEFAULT_LINE_WIDTH = 1.5f;
		private const float DEFAULT_QUAD_SIZE = 5.5f;
		private static XRGizmos _instance;

		#region Init

		[RuntimeInitializeOnLoadMethod]
		private static void Init()
		{
			GameObject holder = new GameObject(nameof(XRGizmos));
			holder.hideFlags = HideFlags.DontSave;
			// DontSave and DontDestroyOnLoad keep the holder out of saved scenes and alive across
			// scene changes.
			DontDestroyOnLoad((XRGizmos)holder.AddComponent(typeof(XRGizmos))); // Add the component
		}

		private void Awake()
		{
			if (_instance != null && _instance != this)
			{
				Destroy(gameObject); 
			}
			else
			{
				_instance = this;
			}
		}

		private void OnDestroy()
		{
			_instance = null;
		}

		private void OnEnable()
		{
			_instance = this;
			RenderPipelineManager.endCameraRendering += Pipeline_EndCameraRender;
			// The blend settings below give alpha blending, as their comments say, with culling
			// and depth writes off.
			_material = new Material(Shader.Find("Hidden/Internal-Colored")); // Use build-in internal shader
			// setup material
			_material.SetInt("_SrcBlend", 5); // SrcAlpha
			_material.SetInt("_DstBlend", 10); // OneMinusSrcAlpha
			_material.SetInt("_Cull", 0); // Off
			_material.SetInt("_ZWrite", 0);
			_material.SetInt("_ZTest", 8);
		}

		private void OnDisable()
		{
			RenderPipelineManager.endCameraRendering -= Pipeline_EndCameraRender;
			_instance = null;
		}

		/// <summary>
		/// Each gizmo therefore lasts one frame; callers must resubmit it every frame to keep it
		/// visible.
		/// </summary>
		private void Update() => 
			Gizmos.Clear();

		#endregion

		#region Rendering

		private static void Pipeline_EndCameraRender(ScriptableRenderContext context, Camera cam) => 
			Camera_PostRender(cam);

		private static void Camera_PostRender(Camera cam)
		{
			// Only Scene view cameras and cameras tagged MainCamera draw, and nothing draws
			// outside play mode.
			bool isMainCam = cam.cameraType == CameraType.SceneView || cam.CompareTag(MAIN_CAMERA);
			if (!Application.isPlaying || !isMainCam)
				return;
			Draw(cam);
		}

		#endregion

		#region Gizmos

		/// <summary>
		/// Draws a line from A to B.
		/// </summary>
		public static IXRGizmo DrawLine(Vector3 from, Vector3 to, Color color) => 
			DrawGizmo(new LineGizmo(from, to, DEFAULT_LINE_WIDTH, color));

		/// <summary>
		/// Draws a triangle by the points.
		/// </summary>
		public static IXRGizmo DrawTriangle(Vector3 v0, Vector3 v1, Vector3 v2, Color color) =>
			DrawGizmo(new TriangleGizmo(v0, v1, v2, color));

		/// <summary>
		/// Draws a quad with the specified options.
		/// </summary>
		public static IXRGizmo DrawQuad(Vector3 position, Color color, float size = DEFAULT_QUAD_SIZE) => 
			DrawGizmo(new QuadGizmo(position, color, size));

		/// <summary>
		/// Draws a wire box with the specified options.
		/// </summary>
		public static void DrawWireBox(Matrix4x4 matrix, Vector3 center, Vector3 extents, Color color)
		{
			// Corners are indexed by sign bits, x as 4, y as 2 and z as 1, so v0 is (-,-,-), v5 is
			// (+,-,+) and v7 is (+,+,+). Each line joins two corners differing in one bit, giving
			// the twelve edges, such as v0 to v4 along x.
			Vector3 TransformPoint(Vector3 point) => matrix.MultiplyPoint(point);
			var v0 = TransformPoint(center + new Vector3(-extents.x, -extents.y, -extents.z));
			var v1 = TransformPoint(center + new Vector3(-extents.x, -extents.y, +extents.z));
			var v2 = TransformPoint(center + new Vector3(-extents.x, +extents.y, -extents.z));
			var v3 = TransformPoint(center + new Vector3(-extents.x, +extents.y, +extents.z));
			var v4 = TransformPoint(center + new Vector3(+extents.x, -extents.y, -extents.z));
			var v5 = TransformPoint(center + new Vector3(+extents.x, -extents.y, +extents.z));
			var v6 = TransformPoint(center + new Vector3(+extents.x, +extents.y, -extents.z));
			var v7 = TransformPoint(center + new Vector3(+extents.x, +extents.y, +extents.z));
			DrawLine(v0, v2, color);
			DrawLine(v0, v4, color);
			DrawLine(v0, v1, color);
			DrawLine(v7, v5, color);
			DrawLine(v7, v3, color);
			DrawLine(v7, v6, color);
			DrawLine(v1, v5, color);
			DrawLine(v1, v3, color);
			DrawLine(v4, v6, color);
			DrawLine(v4, v5, color);
			DrawLine(v2, v3, color);
			DrawLine(v2, v6, color);
		}

		/// <summary>
		/// Draws a wire box matching the transform with the specified options.
		/// </summary>
		public static void DrawWireBox(Transform transform, Vector3 center, Vector3 extents, Color color) => 
			DrawWireBox(transform.localToWorldMatrix, center, extents, color);

		/// <summary>
		/// Draws a rotated wire box.
		/// </summary>
		public static void DrawBounds(Bounds bounds, Quaternion rotation, Color color) =>
			DrawBounds(Matrix4x4.Rotate(rotation), bounds, color);

		/// <summary>
		/// Draws a wire box with the specified options.
		/// </summary>
		public static void DrawBounds(Matrix4x4 matrix, Bounds bounds, Color color) => 
			DrawWireBox(matrix, bounds.center, bounds.extents, color);

		/// <summary>
		/// Draws a wire box matching the transform with the specified options.
		/// </summary>
		public static void DrawBounds(Transform transform, Bounds bounds, Color color) =>
			DrawWireBox(transform.localToWorldMatrix, bounds.center, bounds.extents, color);


		/// <summary>
		/// Outside play mode the gizmo is dropped and null is returned, so callers must handle a
		/// null result.
		/// </summary>
		public static IXRGizmo DrawGizmo(IXRGizmo gizmo)
		{
			if (Application.isPlaying)
			{
				Gizmos.Add(gizmo);
				return gizmo;
			}
			return null;
		}
		private static void Draw(Camera cam)
		{
			if (Gizmos.Count == 0) return;
			// Loading the camera's projection and view matrices lets gizmo vertices be given in
			// world space; PushMatrix and PopMatrix restore GL's previous state.
			GL.PushMatrix();
			GL.LoadProjectionMatrix(cam.projectionMatrix);
			GL.modelview = cam.worldToCameraMatrix;
			_material.SetPass(0);
			foreach (var gizmo in Gizmos)
			{
				// Each gizmo opens its own GL block with its own Mode, so gizmos of different
				// primitive types share one material pass.
				GL.Begin(gizmo.Mode);
				GL.Color(gizmo.Color);
				gizmo.Draw(cam);
				GL.End();
			}
			GL.PopMatrix();
		}

		#endregion
	}
}
