// Stand-in for UnityEngine.Camera: keeps its settings and does the projection math for real
// (screen, viewport and world points, rays), so input code can aim; Render draws nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum StereoTargetEyeMask { None = 0, Left = 1, Right = 2, Both = 3 }

    public partial class Camera : Behaviour
    {
        private static readonly List<Camera> Cameras = new List<Camera>();

        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public StereoTargetEyeMask stereoTargetEye { get; set; } = StereoTargetEyeMask.Both;

        public Camera() { Cameras.Add(this); }

        /// <summary>The enabled camera tagged MainCamera with the lowest depth, as Unity finds it.</summary>
        public static Camera main => Cameras.Where(c => c && c.isActiveAndEnabled && c.CompareTag("MainCamera")).OrderBy(c => c.depth).FirstOrDefault();

        public int pixelWidth => (int)((targetTexture != null ? targetTexture.width : Screen.width) * rect.width);
        public int pixelHeight => (int)((targetTexture != null ? targetTexture.height : Screen.height) * rect.height);
        public float aspect { get => _aspect ?? (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); set => _aspect = value; }
        private float? _aspect;
        public void ResetAspect() { _aspect = null; }

        /// <summary>
        /// Draws nothing and leaves targetTexture as it was, whereas Unity renders the scene into
        /// it.
        /// </summary>
        public void Render() { }

        /// <summary>World to camera space, which looks down -z as in OpenGL.</summary>
        public Matrix4x4 worldToCameraMatrix => Matrix4x4.Scale(new Vector3(1, 1, -1)) * transform.worldToLocalMatrix;

        /// <summary>The OpenGL-style projection of this camera's settings.</summary>
        public Matrix4x4 projectionMatrix
        {
            get
            {
                // Rebuilt from the settings on every read and has no setter, whereas Unity lets a
                // custom projection be assigned.
                var m = Matrix4x4.zero;
                float n = nearClipPlane, f = farClipPlane;
                if (orthographic)
                {
                    var half = HalfExtent(1f);
                    m.m00 = 1f / half.x; m.m11 = 1f / half.y; m.m22 = -2f / (f - n); m.m23 = -(f + n) / (f - n); m.m33 = 1f;
                }
                else
                {
                    var cot = 1f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
                    m.m00 = cot / aspect; m.m11 = cot; m.m22 = -(f + n) / (f - n); m.m23 = -2f * f * n / (f - n); m.m32 = -1f;
                }
                return m;
            }
        }

        // Half sizes of the view at distance 1 (perspective) or in units (orthographic).
        private Vector2 HalfExtent(float distance)
        {
            var halfHeight = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
            return new Vector2(halfHeight * aspect, halfHeight);
        }

        /// <summary>A viewport point (0..1, z = distance along the view) to world space.</summary>
        private Vector3 ViewportToWorldPoint(Vector3 p)
        {
            var half = HalfExtent(p.z);
            var local = new Vector3((p.x * 2f - 1f) * half.x, (p.y * 2f - 1f) * half.y, p.z);
            return transform.TransformPoint(local);
        }

        public Vector3 WorldToViewportPoint(Vector3 world)
        {
            var local = transform.InverseTransformPoint(world);
            var half = HalfExtent(local.z);
            return new Vector3(half.x == 0 ? 0.5f : (local.x / half.x + 1f) * 0.5f, half.y == 0 ? 0.5f : (local.y / half.y + 1f) * 0.5f, local.z);
        }

        private Vector2 PixelOrigin => new Vector2(rect.x * pixelWidth / rect.width, rect.y * pixelHeight / rect.height);
        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3((p.x - PixelOrigin.x) / pixelWidth, (p.y - PixelOrigin.y) / pixelHeight, p.z);
        public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(p.x * pixelWidth + PixelOrigin.x, p.y * pixelHeight + PixelOrigin.y, p.z);
        public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(ScreenToViewportPoint(p));
        public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));

        /// <summary>The ray from the near plane through the viewport point.</summary>
        public Ray ViewportPointToRay(Vector3 p)
        {
            var near = ViewportToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
            var far = ViewportToWorldPoint(new Vector3(p.x, p.y, nearClipPlane + 1f));
            return new Ray(near, orthographic ? transform.forward : far - near);
        }

        public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(ScreenToViewportPoint(p));

        internal override void DestroyNow()
        {
            Cameras.Remove(this);
            base.DestroyNow();
        }
    }
}
