using UnityEngine;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// Renders pictures with a temporary camera into new textures.
    /// </summary>
    public static class ScreenshotHelper
    {
        /// <summary>
        /// A picture of what a camera at the pose sees. A transparent picture keeps an alpha
        /// channel where nothing was drawn.
        /// </summary>
        public static Texture2D TakeScreenShot(Vector3 position, Quaternion rotation, int width, int height, bool transparent)
        {
            var camera = new GameObject("ScreenshotCamera").AddComponent<Camera>();
            camera.transform.SetPositionAndRotation(position, rotation);
            return Render(camera, width, height, transparent ? TextureFormat.ARGB32 : TextureFormat.RGB24);
        }

        /// <summary>
        /// A picture of the canvas as the player sees it, seen straight on, with the given margin
        /// (a fraction of its size) around it; one pixel per canvas unit.
        /// </summary>
        public static Texture2D TakeScreenShot(Canvas canvas, float margin)
        {
            var rect = (RectTransform)canvas.transform;
            var corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            var center = (corners[0] + corners[2]) / 2f;
            var worldHeight = Vector3.Distance(corners[0], corners[1]);

            var camera = new GameObject("ScreenshotCamera").AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = worldHeight * (1f + margin) / 2f;
            camera.transform.SetPositionAndRotation(center - rect.forward * camera.nearClipPlane * 2f, rect.rotation);

            var width = Mathf.Max(1, Mathf.RoundToInt(rect.rect.width * (1f + margin)));
            var height = Mathf.Max(1, Mathf.RoundToInt(rect.rect.height * (1f + margin)));
            return Render(camera, width, height, TextureFormat.RGB24);
        }

        /// <summary>
        /// A picture of the objects under the target, seen from the front and above at the
        /// distance that frames the bounds of their renderers.
        /// </summary>
        public static Texture2D TakeScreenShot(this Transform target, int width, int height)
        {
            var camera = new GameObject("ScreenshotCamera").AddComponent<Camera>();
            var renderers = target.GetComponentsInChildren<Renderer>();
            var bounds = renderers.Length > 0 ? renderers[0].bounds : new Bounds(target.position, Vector3.one);
            foreach (var renderer in renderers)
            {
                bounds.Encapsulate(renderer.bounds);
            }

            var direction = new Vector3(0f, -0.5f, 1f).normalized;
            var radius = Mathf.Max(bounds.extents.magnitude, 0.01f);
            var distance = radius / Mathf.Sin(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
            camera.transform.SetPositionAndRotation(bounds.center - direction * distance, Quaternion.LookRotation(direction));
            return Render(camera, width, height, TextureFormat.RGB24);
        }

        /// <summary>
        /// A picture of what the camera sees; the camera is kept.
        /// </summary>
        public static Texture2D TakeScreenShot(Camera camera, int width, int height)
        {
            return Render(camera, width, height, TextureFormat.RGB24, false);
        }

        private static Texture2D Render(Camera camera, int width, int height, TextureFormat format, bool temporaryCamera = true)
        {
            var target = RenderTexture.GetTemporary(width, height, 24);
            var previous = RenderTexture.active;
            camera.targetTexture = target;
            camera.Render();

            RenderTexture.active = target;
            var texture = new Texture2D(width, height, format, false);
            texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            texture.Apply();

            RenderTexture.active = previous;
            camera.targetTexture = null;
            RenderTexture.ReleaseTemporary(target);
            if (temporaryCamera)
            {
                Object.Destroy(camera.gameObject);
            }
            return texture;
        }
    }
}
