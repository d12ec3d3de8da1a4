/*
 * Serializable display options for the arrow gizmo of a spin clip: whether it appears, its sprite
 * mode, size, colour, offsets, overlay drawing and whether it follows the target.
 * SpinArrowGizmo.Refresh reads them all in one pass, so editing a value here changes a spawned
 * gizmo only when Refresh runs again.
 */
using UnityEngine;

namespace ELNERA.XRProjBase
{
    [System.Serializable]
    public class SpinArrowData
    {
        [SerializeField]
        private bool _show;

        [SerializeField]
        private bool _overlay;

        [SerializeField]
        private SpinArrowMode _arrowMode;

        /// <summary>
        /// World width the gizmo is scaled to; SpinTrack overwrites it with a size taken from the
        /// target's bounds.
        /// </summary>
        [SerializeField]
        private float _size = 0.1f;

        /// <summary>
        /// Distance from the target along the spin axis.
        /// </summary>
        [SerializeField]
        private float _positionOffset;

        /// <summary>
        /// Degrees around the arrow's facing axis, used as the constraint's Z rotation offset.
        /// </summary>
        [SerializeField, Range(0f, 359f)]
        private float _rotationOffset;

        [SerializeField]
        private Color _color = Color.red;

        /// <summary>
        /// When false, the gizmo is placed once and does not follow the target's position.
        /// </summary>
        [SerializeField]
        private bool _moveWithTarget = true;

        public bool Show
        {
            get => _show;
            set => _show = value;
        }

        public SpinArrowMode ArrowMode
        {
            get => _arrowMode;
            set => _arrowMode = value;
        }

        public bool Overlay
        {
            get => _overlay;
            set => _overlay = value;
        }

        public float Size
        {
            get => _size;
            set => _size = value;
        }

        public float PositionOffset
        {
            get => _positionOffset;
            set => _positionOffset = value;
        }

        public float RotationOffset
        {
            get => _rotationOffset;
            set => _rotationOffset = value;
        }

        public Color Color
        {
            get => _color;
            set => _color = value;
        }

        public bool MoveWithTarget
        {
            get => _moveWithTarget;
            set => _moveWithTarget = value;
        }
    }
}
