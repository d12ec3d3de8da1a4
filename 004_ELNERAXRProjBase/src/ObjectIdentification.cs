/*
 * Shows a text label with an object's identification in a pooled popup, anchored to the object.
 * Setting IsVisible to true takes an XRPopup from XRPoolService and gives it this object's
 * transform, settings and a TextMedia. Setting it to false, or destroying the object, hides the
 * popup and gives it back to the pool once it has faded out. Changing Identification updates the
 * shared TextMedia and refreshes any popup on screen.
 */
using ELNERA.BaseUnity;
using ELNERA.XRSerializer;
using TMPro;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    [XRAddComponentMenu(typeof(XRLayerItem))]
    public class ObjectIdentification : XRComponent
    {
        [SerializeField] private string _identification;
        /// <summary>
        /// Defaults come from a static factory: the label is a billboard with a line, no
        /// background, and a position relative to the object.
        /// </summary>
        [SerializeField] private PopupSettings _settings = InternalGetNewSettings();

        private bool _isVisible;

        /// <summary>
        /// Each instance builds one TextMedia and reuses it for every popup it shows.
        /// </summary>
        private TextMedia Media { get; } = InternalGetNewMedia();

        public XRPopup Popup { get; private set; }

        public string Identification
        {
            get => _identification;
            set => InternalSetIdentification(value);
        }

        public PopupSettings Settings
        {
            get => _settings;
            set => _settings = value;
        }

        public bool IsVisible
        {
            get => _isVisible;
            set => InternalSetVisible(value);
        }

        private static XRPoolService Pool => XRPoolService.Instance;

        private void Show()
        {
            Media.Text = Identification;

            Popup = Pool.Spawn<XRPopup>();
            Popup.Show(transform, _settings);
            Popup.SetMedia(Media);
        }

        private void OnDestroy()
        {
            Hide();
        }

        /// <summary>
        /// Popup is cleared before the old one is hidden, so a second Hide, or OnDestroy after
        /// hiding, returns at once.
        /// </summary>
        private void Hide()
        {
            if (Popup == null)
                return;

            XRPopup popup = Popup;
            Popup = null;

            popup.Hide();

            // Returned to the pool only once fully hidden, so its fade-out can finish first.
            Pool.DisposeWhen(popup, () => popup.IsFullyHidden);
        }

        /// <summary>
        /// Names the label after the GameObject and sizes it from the mesh bounds: for bounds of
        /// size (2, 4, 1), Scale becomes 4 and Position becomes (0, 2.6, 0), i.e. 1.3 times the
        /// half-height above the pivot.
        /// </summary>
        public void Reset()
        {
            Identification = name;
            var bounds = transform.CalculatePreciseMeshBounds();
            Settings.Scale = Mathf.Max(bounds.size.x, bounds.size.y, bounds.size.z);
            Settings.Position = Vector3.up * (bounds.extents.y * 1.3f);
        }

        private void InternalSetVisible(bool isVisible)
        {
            // Setting the same value again does nothing, so Show can't spawn a second popup while
            // one is up.
            if (_isVisible == isVisible)
                return;

            _isVisible = isVisible;

            if (_isVisible)
                Show();
            else
                Hide();
        }

        private void InternalSetIdentification(string value)
        {
            _identification = value;
            Media.Text = _identification;

            if (Popup != null)
                Popup.RefreshMedia();
        }

        private static TextMedia InternalGetNewMedia()
        {
            return new TextMedia
            {
                Alignment = TextAlignmentOptions.Center,
                AutoFontSize = true,
                FontColor = XRProjColors.AccentColor2
            };
        }

        private static PopupSettings InternalGetNewSettings()
        {
            return new PopupSettings
            {
                BackgroundEnabled = false,
                LineEnabled = true,
                IsBillboard = true,
                PositionIsRelative = true
            };
        }
    }
}
