/*
 * Defines a timeline clip that shows a popup with text, an image, a video or a live camera view,
 * plus the camera media that renders that view into a temporary render texture. The clip's Type
 * chooses which stored media TargetMedia returns. Assigning a video through Video resizes the clip
 * to the video's duration. The camera media is lazy: its setters only store values until Load
 * creates the camera and texture, and Dispose destroys the camera object and releases the texture.
 */
using ELNERA.BaseUnity;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    [System.Serializable]
    public class PopupCameraMedia : ITextureAsset
    {
        /// <summary>
        /// A new GUID for each instance; Load also uses it to name the camera GameObject.
        /// </summary>
        public string Name { get; } = GuidUtils.NewGuid();
        public Texture2D[] Thumbnails => null;
        
        /// <summary>
        /// Width and Height read the render texture, so they need Load to have run first.
        /// </summary>
        public int Width => Target.width;

        public int Height => Target.height;

        [SerializeField]
        private float _fieldOfView = 60f;

        [SerializeField]
        private int _textureWidth = 1280;
        
        [SerializeField]
        private int _textureHeight = 720;

        [SerializeField]
        private float _farClip = 10f;

        [SerializeField]
        private Vector3 _cameraPosition;
        
        [SerializeField]
        private Quaternion _cameraRotation;

        private RenderTexture _renderTexture;
        
        private Camera _camera;

        private Transform _cameraTransform;
        
        private bool _isLoaded;

        public Texture Target => _renderTexture;

        public float FieldOfView
        {
            get => _fieldOfView;
            set
            {
                _fieldOfView = value;
                Refresh();
            }
        }
        
        public Vector3 CameraPosition
        {
            get => _cameraPosition;
            set
            {
                _cameraPosition = value;
                Refresh();
            }
        }
        
        public Quaternion CameraRotation
        {
            get => _cameraRotation;
            set
            {
                _cameraRotation = value;
                Refresh();
            }
        }

        /// <summary>
        /// Unlike the other setters this does not call Refresh, so a new value reaches the camera
        /// only on the next Load.
        /// </summary>
        public float FarClip
        {
            get => _farClip;
            set => _farClip = value;
        }

        public bool IsLoaded => _isLoaded;

        public void Load()
        {
            // Calling Load again while loaded does nothing, so no second camera or texture is
            // created.
            if (_isLoaded) return;
            
            _cameraTransform = new GameObject(Name + "_Camera").transform;
            _camera = _cameraTransform.AddComponent<Camera>();
            
            // Taken from Unity's temporary texture pool with a 24-bit depth buffer; Dispose hands
            // it back with ReleaseTemporary.
            _renderTexture = RenderTexture.GetTemporary(_textureWidth, _textureHeight, 24);
            
            const float nearClipPlane = 0.001f;
            
            _camera.nearClipPlane = nearClipPlane;
            _camera.farClipPlane = _farClip;

            _camera.targetTexture = _renderTexture;
            // With no stereo eye the camera draws only into its texture, not to an XR display.
            _camera.stereoTargetEye = StereoTargetEyeMask.None;

            // Only objects on these two named layers appear in the popup view.
            _camera.cullingMask = LayerMask.GetMask("Default", "Interactable");
            
            // Set before Refresh, which would otherwise return early and leave the stored field of
            // view and pose unapplied.
            _isLoaded = true;
            
            // Refresh settings
            Refresh();
        }

        void Refresh()
        {
            // Before Load there is no camera; the values stay in the fields and Load applies them.
            if (!_isLoaded)
            {
                return;
            }
            
            _camera.fieldOfView = _fieldOfView;
            _cameraTransform.position = _cameraPosition;
            _cameraTransform.rotation = _cameraRotation;
        }

        public void Dispose()
        {
            // Assumes Load has run, since the camera transform and texture exist only after it.
            Object.Destroy(_cameraTransform.gameObject);
            
            RenderTexture.ReleaseTemporary(_renderTexture);
            _isLoaded = false;
            
            _renderTexture = null;
        }

        public override string ToString()
        {
            return "Name: " + Name;
        }
    }

    public class PopupClip : TimelineClip
    {
        [SerializeField]
        private TextMedia _text = new TextMedia
        {
            Alignment = TextAlignmentOptions.Center,
            AutoFontSize = true,
            Text = "Popup",
            FontColor = Color.white
        };

        [SerializeField]
        private PopupMediaType _type;
        
        [SerializeField]
        private ImageMediaObject _image;

        [SerializeField]
        private VideoMediaObject _video;
        
        [SerializeField]
        private float _volume = 1f; 
        
        [SerializeField]
        private PopupCameraMedia _cameraMedia = new PopupCameraMedia();
        
        public TextMedia Text
        {
            get => _text;
            set => _text = value;
        }
        
        public ImageMediaObject Image
        {
            get => _image;
            set => _image = value;
        }

        public VideoMediaObject Video
        {
            get => _video;
            set => Internal_SetVideo(value);
        }

        public PopupCameraMedia CameraMedia => _cameraMedia;

        public float CameraFieldOfView
        {
            get => _cameraMedia.FieldOfView;
            // Forwards to the camera media, whose setter refreshes the live camera if it is
            // loaded.
            set => _cameraMedia.FieldOfView = value;
        }

        public float Volume
        {
            get => _volume;
            set => _volume = value;
        }
        
        
        public PopupMediaType Type
        {
            get => _type;
            set => _type = value;
        }

        bool IsText => _type == PopupMediaType.Text;
        
        bool IsImage => _type == PopupMediaType.Image;
        
        bool IsVideo => _type == PopupMediaType.Video;
        
        bool IsCamera => _type == PopupMediaType.Camera;
        
        /// <summary>
        /// Null when the type is Video or Image but no object is assigned.
        /// </summary>
        [CanBeNull]
        public IMedia TargetMedia
        {
            get
            {
                if (IsText)
                {
                    return _text;
                }
                
                if (IsVideo)
                {
                    if (_video == null) return null;
                    
                    return _video.Asset;
                }
                
                if (IsImage)
                {
                    if (_image == null) return null;
                    
                    return _image.Asset;
                }
                
                // Any type that is not Text, Video or Image falls through to the camera media.
                return _cameraMedia;
            }
        }

        void Internal_SetVideo(VideoMediaObject video)
        {
            _video = video;
            AutoLength();
        }
        
        public void AutoLength()
        {
            // Only a video popup with an assigned video is resized; the clip's Duration becomes
            // the duration reported by the video's media info.
            if (IsVideo && _video != null)
            {
                VideoInfo info = _video.Media;
                Duration = info.Duration;
            }
        }

    }
}
