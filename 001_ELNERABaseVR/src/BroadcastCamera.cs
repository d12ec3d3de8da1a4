/*
 * Renders a canvas into an off-screen texture through the Camera on this GameObject, which Awake
 * caches before other members use it. AdjustCameraSize aims an orthographic view at the canvas and
 * swaps in a temporary texture, and OnDestroy releases it.
 */
using UnityEngine;
using Zenject;

namespace ELNERA.BaseVR
{
   public class BroadcastCamera : MonoBehaviour
   {
      private Camera _camera;

      public RenderTexture Texture
      {
         get => _camera.targetTexture;

         private set => _camera.targetTexture = value;
      }


      private void Awake() => _camera = GetComponent<Camera>();


      private void OnDestroy()
      {
         if (Texture != null)
            Texture.Release();
      }


      public void EnableRender(bool enable) => _camera.enabled = enable;


      public Texture GetRenderTexture() => _camera.targetTexture;


      public void AdjustCameraSize(RectTransform canvas, float distance = 0.35f)
      {
         var rect           = canvas.rect;
         var pov            = _camera.transform;
         _camera.orthographic     = true;
         // Orthographic size is half the view height in world units, so a 1000-unit rect at scale
         // 0.001 gives 0.5.
         _camera.orthographicSize = (rect.height / 2) * canvas.lossyScale.x;
         pov.position             = canvas.position - canvas.forward * distance;
         pov.rotation             = canvas.rotation;
         var targetWidth  = Screen.width;
         // Height keeps the canvas aspect ratio, so width 1920 with an 800 by 600 rect gives 1440.
         var targetHeight = Mathf.RoundToInt(targetWidth * (rect.size.y / rect.size.x));
         if (Texture != null)
            Texture.Release();
         Texture = RenderTexture.GetTemporary(targetWidth, targetHeight, 16, RenderTextureFormat.ARGB32);
      }
   }
}
