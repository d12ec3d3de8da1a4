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
        [SerializeField] private bool _screenSpace;
        [SerializeField] private float _screenWidth = 400f;
        [SerializeField] private TextAnchor _screenAnchor = TextAnchor.MiddleCenter;
        [SerializeField] private bool _overlay;
        [SerializeField] private Color _backgroundColor = Color.black;
        [SerializeField] private float _margin = 10f;
        [SerializeField] private bool _useRoundEdge = true;
        [SerializeField] private PopupConnectionPoint _connectionPoint;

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

        public Vector3 EulerAngles
        {
            get => _rotation.eulerAngles;
            set => _rotation = Quaternion.Euler(value);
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

        /// <summary>
        /// Shown on the screen, at the anchor, ScreenWidth pixels wide, instead of in the scene.
        /// </summary>
        public bool ScreenSpace
        {
            get => _screenSpace;
            set => _screenSpace = value;
        }

        public float ScreenWidth
        {
            get => _screenWidth;
            set => _screenWidth = value;
        }

        public TextAnchor ScreenAnchor
        {
            get => _screenAnchor;
            set => _screenAnchor = value;
        }

        /// <summary>
        /// Drawn over the scene, never hidden behind objects.
        /// </summary>
        public bool Overlay
        {
            get => _overlay;
            set => _overlay = value;
        }

        public Color BackgroundColor
        {
            get => _backgroundColor;
            set => _backgroundColor = value;
        }

        public float Margin
        {
            get => _margin;
            set => _margin = value;
        }

        public bool UseRoundEdge
        {
            get => _useRoundEdge;
            set => _useRoundEdge = value;
        }

        public PopupConnectionPoint ConnectionPoint
        {
            get => _connectionPoint;
            set => _connectionPoint = value;
        }
    }
}
