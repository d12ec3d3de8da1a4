/*
 * Renders a camera into a temporary render texture and exposes that texture through an image media
 * object, so the live camera view can be used like any other image. The texture exists only while
 * the object is enabled: OnEnable allocates it and points both the camera and the image asset at
 * it, and OnDisable releases it.
 */
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using UnityEngine;


namespace ELNERA.XRProjBase
{
    [LibraryId("LiveImage")]
    [DefaultFolder("LiveImage")]
    public class LiveImageObject : LibraryObject
    {
        [SerializeField, IgnoreField]
        private ImageMediaObject _image;
        [SerializeField, IgnoreField]
        private Camera _camera;
        private RenderTexture _texture;

        #region SerializeProperties

        [SerializeProperty]
        public float FieldOfView
        {
            get => _camera.fieldOfView;
            set => _camera.fieldOfView = value;
        }

        [SerializeProperty]
        public float Distance
        {
            // Maps to the far clip plane, so scene content beyond this distance is not drawn into
            // the image.
            get => _camera.farClipPlane;
            set => _camera.farClipPlane = value;
        }
        #endregion

        public ImageMediaObject Image
        {
            get => _image;
        }


        public RenderTexture Texture => _texture;

        private void OnEnable()
        {
            _texture = RenderTexture.GetTemporary(1280, 720, 24);
            _texture.name = "LiveImage";

            _camera.targetTexture = _texture;

            if (_image.Asset == null)
            {
                _image.Asset = MediaAsset.Create<ImageAsset>(_texture, null);
                _image.Asset.IsPersistent = false;
            }
            else
            {
                // Each enable gets a fresh temporary texture, so an existing asset is retargeted
                // to it instead of being recreated.
                _image.Asset.Target = _texture;
            }
        }

        private void Update() { }

        private void OnDisable()
        {
            if(_texture != null)
            {
                RenderTexture.ReleaseTemporary(_texture);
                _texture = null;
            }
        }
    }
}
