/*
 * Teleport marker made of an arrow pointer and a ground marker, exposed through ICameraPose as a
 * pose with position, rotation, mode and focus distance. Enabled instances sit in the shared All
 * list and leave it when disabled. Highlighting fades the marker materials between the base and
 * highlight colors with DOTween. Update clears the highlight every frame, so callers must keep
 * asking for it to keep it lit. In Portal mode, the player's head entering the trigger hides both
 * renderers until it leaves.
 */
using System.Collections.Generic;
using DG.Tweening;
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.BaseVR
{
    /// <summary> Need VRBaseScenes.TeleportPoint layer for Raycast </summary>
    [DefaultExecutionOrder(-1)]
    public class TeleportPoint : MonoBehaviour, ICameraPose
    {
        #region Component References
        /// <summary> Assign from inspector </summary>
        [SerializeField] private GameObject _arrowPointer;
        /// <summary> Assign from inspector </summary>
        [SerializeField] private GameObject _groundMarker;
        #endregion

        #region Properties
        [SerializeField] private CameraPoseMode _mode;
        [SerializeField, ColorUsage(true, true)]
        private Color _color = new Color(0.117f, 0.4745f, 0.4745f, 1f);
        [SerializeField, ColorUsage(true, true)]
        private Color _highlightColor = new Color(0.3529f, 0.8235f, 0.8235f, 1f);
        [SerializeField] private float _focusDistance = 1;

        private bool _highlight;
        private bool _isActive;
        #endregion

        /// <summary>
        /// Shared by every instance; holds only currently enabled points, in the order they were
        /// enabled.
        /// </summary>
        public static readonly List<TeleportPoint> All = new List<TeleportPoint>();

        Renderer _groundMarkerRender, _arrowPointerRender;

        #region Interfaces
        public CameraPoseMode Mode
        {
            get { return _mode; }
            set { Internal_SetTeleportMode(value); }
        }
        public float FocusDistance
        {
            get => _focusDistance;
            set => _focusDistance = value;
        }
        public bool IsActive
        {
            get { return _isActive; }
            set { SetActive(value); }
        }
        public Transform Transform => transform;
        #endregion

        #region MonoBehaviour API
        void Awake()
        {
            _groundMarkerRender = _groundMarker.GetComponent<Renderer>();
            _arrowPointerRender = _arrowPointer.GetComponent<Renderer>();

            Internal_SetTeleportMode(_mode);
            // _isActive is not serialized, so unless IsActive was set earlier it is false here and
            // the markers start hidden until SetActive(true).
            if (!_isActive) SetActive(false);
        }

        private void OnEnable()
        {
            All.Add(this);

            // A zero duration snaps both materials to the base color each time the point is
            // enabled.
            TweenColor(_color, _groundMarkerRender, 0);
            TweenColor(_color, _arrowPointerRender, 0);
        }
        private void OnDisable()
        {
            All.Remove(this);
        }

        private void Update()
        {
            // The highlight lasts one frame; a caller must call SetHighlighted(true) every frame,
            // and once it stops, this line fades the markers back to _color.
            if (_highlight) SetHighlighted(false);
        }

        private void OnTriggerEnter(Collider other)
        {
            if (_mode == CameraPoseMode.Portal && other.MatchTag(Tags.PlayerHead))
            {
                Internal_SetRenderEnabled(false);
            }
        }
        private void OnTriggerExit(Collider other)
        {
            if (_mode == CameraPoseMode.Portal && other.MatchTag(Tags.PlayerHead))
            {
                Internal_SetRenderEnabled(true);
            }
        }
        #endregion

        #region Public API
        public Vector3 GetPosition()
        {
            return transform.position;
        }

        public Quaternion GetRotation()
        {
            return transform.rotation;
        }

        public void SetActive(bool active)
        {
            _isActive = active;
            _arrowPointer.SetActive(active);
            // In other modes the ground marker stays hidden, as set by Internal_SetTeleportMode.
            if (_mode == CameraPoseMode.Ground) _groundMarker.SetActive(active);
        }

        public void SetHighlighted(bool highlight)
        {
            // Repeated calls with the same state return here, so highlighting every frame does not
            // restart the fade.
            if (highlight == _highlight) return;

            // Stops running tweens on both marker materials before starting new ones, so a quick
            // highlight toggle does not leave an older fade finishing last.
            _groundMarkerRender.material.DOKill();
            _arrowPointerRender.material.DOKill();
            var target = highlight ? _highlightColor : _color;
            // The ground marker only fades in Ground mode, the only mode where it is shown.
            if (_mode == CameraPoseMode.Ground)
                TweenColor(target, _groundMarkerRender);

            TweenColor(target, _arrowPointerRender);
            _highlight = highlight;
        }
        #endregion

        #region Internal
        private void Internal_SetTeleportMode(CameraPoseMode mode)
        {
            _mode = mode;
            _groundMarker.SetActive(_mode == CameraPoseMode.Ground);
            // Turns the renderers back on, so changing mode also undoes a Portal hide.
            Internal_SetRenderEnabled(true);
        }

        private void TweenColor(Color target, Renderer render, float timer = 0.5f)
        {
            render.material.DOColor(target, timer);
        }

        private void Internal_SetRenderEnabled(bool enable)
        {
            if (_arrowPointerRender.IsRefNull()) return;

            // Both renderers are set together, so the pair always shows or hides as one.
            _arrowPointerRender.enabled = _groundMarkerRender.enabled = enable;
        }
        #endregion
    }
}
