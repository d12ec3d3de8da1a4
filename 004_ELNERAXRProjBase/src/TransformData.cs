using System;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// A transform key's values: local position, rotation (euler angles) and scale, and whether
    /// the key sets the position, the rotation and the scale.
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
    }
}
