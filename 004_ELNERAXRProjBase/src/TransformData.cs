using System;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// A transform key's values: local position, rotation (euler angles) and scale, whether
    /// the key sets the position, the rotation and the scale, and how the motion into the key eases.
    /// </summary>
    [Serializable]
    public class TransformData
    {
        [SerializeField] private Vector3 _position;
        [SerializeField] private Vector3 _rotation;
        [SerializeField] private Vector3 _scale = Vector3.one;
        [SerializeField] private bool _usePosition;
        [SerializeField] private bool _useRotation;
        [SerializeField] private bool _useScale;
        [SerializeField] private bool _easeIn;
        [SerializeField] private bool _easeOut;

        public Vector3 Position
        {
            get => _position;
            set => _position = value;
        }

        public Vector3 Rotation
        {
            get => _rotation;
            set => _rotation = value;
        }

        public Vector3 Scale
        {
            get => _scale;
            set => _scale = value;
        }

        public bool UsePosition
        {
            get => _usePosition;
            set => _usePosition = value;
        }

        public bool UseRotation
        {
            get => _useRotation;
            set => _useRotation = value;
        }

        public bool UseScale
        {
            get => _useScale;
            set => _useScale = value;
        }

        /// <summary>
        /// The motion from the previous key to this one starts slowly (see <see cref="EaseFunctions.GetEase"/>).
        /// </summary>
        public bool EaseIn
        {
            get => _easeIn;
            set => _easeIn = value;
        }

        /// <summary>
        /// The motion from the previous key to this one ends slowly.
        /// </summary>
        public bool EaseOut
        {
            get => _easeOut;
            set => _easeOut = value;
        }
    }
}
