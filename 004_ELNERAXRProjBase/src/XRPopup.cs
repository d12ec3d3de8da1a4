using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// A pooled popup that shows one media (text, image, video or camera view) beside a target,
    /// placed by its <see cref="PopupSettings"/>. The media is opened in the popup's
    /// <see cref="MediaPlayer"/>, found among its children.
    /// </summary>
    public class XRPopup : PoolableObject
    {
        private MediaPlayer _player;
        private Transform _target;
        private PopupSettings _settings;

        public IMedia Media { get; private set; }

        public BillboardMode BillboardMode { get; set; }

        /// <summary>
        /// Off, a popup whose settings ask for the screen is shown in the scene instead.
        /// </summary>
        public bool AllowScreenMode { get; set; } = true;

        private bool InScreenSpace => AllowScreenMode && _settings != null && _settings.ScreenSpace;
        public bool IsVisible { get; private set; }

        /// <summary>
        /// The popup hides at once, so it is fully hidden as soon as it is not visible.
        /// </summary>
        public bool IsFullyHidden => !IsVisible;

        private MediaPlayer Player => _player != null ? _player : _player = GetComponentInChildren<MediaPlayer>(true);

        public void Show(Transform target, PopupSettings settings)
        {
            _target = target;
            _settings = settings;
            IsVisible = true;
            UpdatePose();
        }

        public void UpdateTarget(Transform target)
        {
            _target = target;
            UpdatePose();
        }

        public void UpdateSettings(PopupSettings settings)
        {
            _settings = settings;
            UpdatePose();
        }

        public void Hide()
        {
            IsVisible = false;
            SetTextMedia(null);
            Media = null;
            if (Player != null)
            {
                Player.Dispose();
            }
        }

        /// <summary>
        /// Opening the media already shown does nothing.
        /// </summary>
        public void SetMedia(IMedia media)
        {
            if (ReferenceEquals(Media, media))
            {
                return;
            }

            SetTextMedia(media as TextMedia);
            Media = media;
            RefreshMedia();
        }

        /// <summary>
        /// Opens the current media again, after it changed.
        /// </summary>
        public void RefreshMedia()
        {
            if (Player != null && Media != null)
            {
                Player.Open(Media);
            }
        }

        /// <summary>
        /// A text is opened again each time it reports a change.
        /// </summary>
        private void SetTextMedia(TextMedia text)
        {
            if (Media is TextMedia old)
            {
                old.OnUpdate -= RefreshMedia;
            }

            if (text != null)
            {
                text.OnUpdate += RefreshMedia;
            }
        }

        public T GetPlayback<T>() where T : class
        {
            return Player != null ? Player.GetPlayback<T>() : null;
        }

        private void LateUpdate()
        {
            if (IsVisible)
            {
                UpdatePose();
            }
        }

        /// <summary>
        /// A relative position is an offset from the target; a billboard turns to face the main camera.
        /// </summary>
        private void UpdatePose()
        {
            if (_settings == null || InScreenSpace)
            {
                return;
            }

            var position = _settings.Position;
            if (_settings.PositionIsRelative && _target != null)
            {
                position += _target.position;
            }

            transform.position = position;
            transform.localScale = Vector3.one * _settings.Scale;

            var camera = Camera.main;
            transform.rotation = (_settings.IsBillboard || BillboardMode == BillboardMode.Target) && camera != null
                ? Quaternion.LookRotation(position - camera.transform.position)
                : _settings.Rotation;
        }
    }
}
