/*
 * Drives an offscreen capture camera. Awake gives the component its own render texture and
 * connects it to both the camera and the preview image. Zoom maps a 0–1 value onto the field of
 * view, and TakeSnapshot renders once and copies the result into a new Texture2D. Show and Hide
 * switch the preview panel and the camera's rendering on and off together.
 */
using ELNERA.BaseUnity;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.BaseVR
{
    public class SnapshotCamera : MonoBehaviour
    {
        public RenderTexture RenderTarget;
        public DisplayGroup SnapshotPreview;
        public RawImage PreviewImage;
        public Camera Camera;
        public float MaxFOV = 60;
        public float MinFOV = 10;
        public SoundBehaviour SnapshotSound;

        private Transform CameraTransform => Camera.transform;

        public float Zoom
        {
            // Zoom 0 gives MaxFOV and 1 gives MinFOV. Lerp clamps its input, so with 60 and 10 a
            // value of 0.5 gives 35° and 1.4 gives 10°, which reads back as 1.
            get => Mathf.InverseLerp(MaxFOV, MinFOV, Camera.fieldOfView);
            set => Camera.fieldOfView = Mathf.Lerp(MaxFOV, MinFOV, value);
        }

        private void Awake()
        {
            // Copying the asset keeps several instances from drawing into one shared texture.
            RenderTarget = Instantiate(RenderTarget);
            Camera.targetTexture = RenderTarget;
            PreviewImage.texture = RenderTarget;
        }

        public void Transform(Vector3 position, Quaternion rotation)
        {
            CameraTransform.position = position;
            CameraTransform.rotation = rotation;
        }

        public void SetZoom(float normalizedZoom)
        {
            Zoom = normalizedZoom;
        }

        public Texture2D TakeSnapshot()
        {
            Camera.Render();

            RenderTexture.active = RenderTarget;
            var snapshot = new Texture2D(RenderTarget.width, RenderTarget.height, TextureFormat.RGB24, true, QualitySettings.activeColorSpace == ColorSpace.Linear);
            snapshot.anisoLevel = 1;
            // ReadPixels copies from RenderTexture.active, which is why the target is made active
            // first. Apply then uploads the pixels, and the caller receives the new texture.
            snapshot.ReadPixels(new Rect(0, 0, RenderTarget.width, RenderTarget.height), 0, 0);
            snapshot.Apply();

            SnapshotSound.Play();
            
            return snapshot;
        }

        public void Show()
        {
            SnapshotPreview.Show();
            Camera.enabled = true;
        }

        public void Hide()
        {
            SnapshotPreview.Hide();
            Camera.enabled = false;
        }
    }
}
