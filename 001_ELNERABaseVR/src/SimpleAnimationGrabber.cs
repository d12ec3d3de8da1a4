/*
 * Animated grabber with a fixed locator for the right hand. For the left hand it either uses a
 * separate locator or turns the right one by half a turn.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace ELNERA.BaseVR
{
    public class SimpleAnimationGrabber : CustomAnimationGrabber
    {
        [SerializeField] private Transform _locator;
        [SerializeField] private LeftHandMode _leftMode;
        [SerializeField] private Transform _leftHandLocator;

        protected override void GetLocatorTransformation(HandSide hand, Vector3 worldAttachPosition, Quaternion worldAttachRotation,
            out Vector3 worldPosition, out Quaternion worldRotation)
        {
            var locator = _locator;
            if (hand == HandSide.Left && _leftMode == LeftHandMode.Custom)
            {
                locator = _leftHandLocator;
            }

            worldPosition = locator.position;
            worldRotation = locator.rotation;

            // Flip the locator rotation for the left hand
            if (hand == HandSide.Left && _leftMode == LeftHandMode.Flip)
            {
                // The locator rotation is expressed relative to this object, turned 180 degrees
                // about Y in that frame, then converted back to world; the position is unchanged.
                // Example: a locator aligned with the object ends up facing its back.
                var rotation = transform.rotation;
                Quaternion localOffset = Quaternion.Inverse(rotation) * worldRotation;
                localOffset = Quaternion.Euler(0, 180, 0) * localOffset;
                worldRotation = rotation * localOffset;
            }
        }

        private bool UseCustom()
        {
            return _leftMode == LeftHandMode.Custom;
        }

        /// <summary>
        /// Creates a child GameObject named after this one with _OBJ replaced by _LCT, stores it as
        /// _locator, and calls Zero on it.
        /// </summary>
        private void AddLocator()
        {
            var go = new GameObject(name.Replace("_OBJ", "_LCT"));
            _locator = go.transform;
            _locator.parent = transform;
            _locator.Zero();
        }

        private bool HasLocator()
        {
            return _locator != null;
        }
    }
}
