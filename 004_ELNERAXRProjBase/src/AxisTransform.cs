using UnityEngine;
using UnityEngine.Events;
using ELNERA.XRSerializer;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Represents a place of origin.
    /// Normally it's just a parent transform, but in case of some exceptions it can be done via this class
    /// </summary>
    [ExecuteInEditMode()]
    [DefaultExecutionOrder(-1)]
    public class AxisTransform : XRComponent
    {
        [SerializeField]
        private Matrix4x4 _matrix = Matrix4x4.identity;

        public Matrix4x4 Matrix => _matrix;
        public UnityEvent OnUpdateWorld { get; } = new UnityEvent();

        public Vector3 LocalPosition
        {
            // Reading this back after setting it returns the same value only while the matrix is
            // unchanged.
            get => Matrix.inverse.MultiplyPoint(transform.localPosition);
            set => transform.localPosition = Matrix.MultiplyPoint(value);
        }

        public Quaternion LocalRotation
        {
            get => Matrix.inverse.rotation * transform.localRotation;
            set => transform.localRotation = Matrix.rotation * value;
        }

        public Vector3 LocalScale { get => transform.localScale; set => transform.localScale = value; }
        public Transform Parent { get => transform.parent; set => transform.parent = value; }

        /// <summary>
        /// Sets local position and rotation to zero
        /// </summary>
        public void Zero(bool scale = false)
        {
            // This puts the transform at the matrix origin, not at the parent's origin.
            LocalPosition = Vector3.zero;
            LocalRotation = Quaternion.identity;

            if(scale)
            {
                LocalScale = Vector3.one;
            }
        }

        /// <summary>
        /// Updates worlds position and rotation on the scene using local ones
        /// </summary>
        public virtual void UpdateWorld()
        {
            // Captures the current pose with unit scale. Afterwards LocalPosition reads zero and
            // LocalRotation reads identity until the transform moves. The matrix is stored before
            // the event fires, so listeners see it.
            _matrix = Matrix4x4.TRS(transform.localPosition, transform.localRotation, Vector3.one);

            OnUpdateWorld?.Invoke();
        }

        /// <summary>
        /// Through Unity's null check, a destroyed component also yields null here.
        /// </summary>
        public static implicit operator Transform(AxisTransform at) => at == null ? null : at.transform;
    }
}
