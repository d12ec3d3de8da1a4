/*
 * Grabber for a tube-shaped object. The hand can hold it anywhere along a segment that starts at
 * _tubeOrigin and runs _tubeLength along its forward axis.
 */
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.BaseVR
{
    public class TubeGrabber : CustomAnimationGrabber
    {
        [SerializeField] private Transform _tubeOrigin;

        [SerializeField] private float _tubeLength = 1f;

        protected override void GetLocatorTransformation(HandSide hand, Vector3 worldAttachPosition, Quaternion worldAttachRotation,
            out Vector3 worldPosition, out Quaternion worldRotation)
        {
            var localStart = _tubeOrigin.position;
            // TransformPoint applies _tubeOrigin's scale, so the length is in its local units.
            var localEnd = _tubeOrigin.TransformPoint(Vector3.forward * _tubeLength);

            // Move object along a position of a line
            worldPosition = Math3d.ProjectPointOnLineSegment(localStart, localEnd, worldAttachPosition);

            // Since the tube should be rotationally symmetrical, use world rotation
            worldRotation = worldAttachRotation;
        }

        /// <summary>
        /// Draws the segment in the editor when the object is selected.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            if (_tubeOrigin != null)
            {
                Gizmos.color = Color.green;
                Gizmos.DrawRay(_tubeOrigin.position, _tubeOrigin.forward * _tubeLength);
            }
        }
    }
}
