using System;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Where and how a popup is shown: its position (relative to its target or in the world),
    /// rotation, scale, whether it faces the viewer, and its line and background.
    /// </summary>
    [Serializable]
    public class PopupSettings
    {
        [SerializeField] private Vector3 _position;
        [SerializeField] private Quaternion _rotation = Quaternion.identity;
        [SerializeField] private float _scale = 1f;
        [SerializeField] private bool _positionIsRelative;
        [SerializeField] private bool _isBillboard;
        [SerializeField] private bool _lineEnabled = true;
        [SerializeField] private bool _backgroundEnabled = true;

        public Vector3 Position
        {
            get => _position;
            set => _position = value;
        }

        public Quaternion Rotation
        {
            get => _rotation;
            set => _rotation = value;
        }

        public float Scale
        {
            get => _scale;
            set => _scale = value;
        }

        /// <summary>
        /// When true, Position is an offset from the target's position.
        /// </summary>
        public bool PositionIsRelative
        {
            get => _positionIsRelative;
            set => _positionIsRelative = value;
        }

        public bool IsBillboard
        {
            get => _isBillboard;
            set => _isBillboard = value;
        }

        public bool LineEnabled
        {
            get => _lineEnabled;
            set => _lineEnabled = value;
        }

        public bool BackgroundEnabled
        {
            get => _backgroundEnabled;
            set => _backgroundEnabled = value;
        }
    }
}
