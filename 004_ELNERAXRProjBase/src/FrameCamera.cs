using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Base for camera controllers that move the view toward a target.
    /// </summary>
    public abstract class FrameCamera : MonoBehaviour
    {
        [SerializeField]
        private bool _canFrame = true;

        /// <summary>
        /// Whether the camera is able to start a new frame.
        /// </summary>
        public bool CanFrame
        {
            get => _canFrame;
            set => _canFrame = value;
        }

        /// <summary>
        /// Switches to a new frame target with immediate effect and a given focus distance.
        /// </summary>
        /// <param name="target">The new frame target.</param>
        /// <param name="relativePos">The target position in the parent target's local space.</param>
        /// <param name="relativeDir">The target direction in the parent target's local space.</param>
        /// <param name="distance">The new focus distance.</param>
        public void GoTo(Transform target, Vector3 relativePos, Vector3 relativeDir, float distance)
        {
            Frame(target, relativePos, relativeDir, 0, distance);
        }

        /// <summary>
        /// Switches to a new frame target with a transition and a given focus distance.
        /// </summary>
        /// <param name="target">The new frame target.</param>
        /// <param name="relativePos">The target position in the parent target's local space.</param>
        /// <param name="relativeDir">The target direction in the parent target's local space.</param>
        /// <param name="time">The duration of the frame transition.</param>
        /// <param name="distance">The new focus distance.</param>
        public void Frame(Transform target, Vector3 relativePos, Vector3 relativeDir, float time, float distance)
        {
            // When framing is disabled, both GoTo and Frame do nothing.
            if (!CanFrame)
            {
                return;
            }

            // The relative position and direction are converted into world space using the
            // target's transform.
            var position = target.TransformPoint(relativePos);
            var forward = target.TransformDirection(relativeDir);
            InternalSetTarget(target, position, forward, time, distance);
        }

        public abstract void Teleport(Hotspot hotspot, float time, float distance, bool spaced);

        protected abstract void InternalSetTarget(Transform target, Vector3 pos, Vector3 forward, float time, float distance);
    }
}
