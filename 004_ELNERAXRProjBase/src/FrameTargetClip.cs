using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Represents a timeline clip item that frame the camera in order to center the attention on a given <see cref="XRObject"/>.
    /// </summary>
    public class FrameTargetClip : TimelineClip
    {
        /// <summary>
        /// Default focus distance is 1.
        /// </summary>
        [SerializeField]
        private float _focusDistance = 1;

        /// <summary>
        /// The focus distance to be used.
        /// </summary>
        public float FocusDistance
        {
            get => _focusDistance;
            set => _focusDistance = value;
        }

        /// <summary>
        /// The target position relative to the target's local space.
        /// </summary>
        public Vector3 RelativePosition = Vector3.forward;

        /// <summary>
        /// The target direction relative to the target's local space.
        /// </summary>
        public Vector3 RelativeDirection = Vector3.forward;
    }
}
