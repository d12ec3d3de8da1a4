using UnityEngine;

namespace ELNERA.BaseVR
{
    /// <summary>
    /// Carries a grabbed object from a distance: each physics step the object is placed so that the
    /// point where it was grabbed sits at TargetPosition, turned to TargetRotation.
    /// </summary>
    public class PhysicsMover : MonoBehaviour
    {
        private Transform _target;
        private Vector3 _localGrabPoint;
        private Quaternion _rotationOffset;

        public bool HasTarget => _target != null;
        public Vector3 TargetPosition { get; set; }
        public Quaternion TargetRotation { get; set; }

        /// <summary>The grab point of the carried object, in world space.</summary>
        public Vector3 Position => HasTarget ? _target.TransformPoint(_localGrabPoint) : transform.position;

        public void Grab(Transform target, Vector3 grabPoint, Quaternion rotation)
        {
            _target = target;
            _localGrabPoint = target.InverseTransformPoint(grabPoint);
            // The object keeps the turn it has relative to the rotation it is grabbed with.
            _rotationOffset = Quaternion.Inverse(rotation) * target.rotation;
            TargetPosition = grabPoint;
            TargetRotation = rotation;
        }

        public void Release() => _target = null;

        private void FixedUpdate()
        {
            if (!HasTarget) return;
            _target.rotation = TargetRotation * _rotationOffset;
            _target.position += TargetPosition - Position;
        }
    }
}
