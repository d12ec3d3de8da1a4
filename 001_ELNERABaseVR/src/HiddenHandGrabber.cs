/*
 * Grabber that hides the hand and uses no custom animation, placing the object so that _locator
 * lands on the hand's own transform. The attach pose passed to GetLocatorTransformation is
 * ignored, and the hand side makes no difference.
 */
using UnityEngine;

namespace ELNERA.BaseVR
{
    public class HiddenHandGrabber : CustomInteractableGrabber
    {
        [SerializeField] private Transform _locator;
        public override float GripOpening => 0f;

        public override bool HideHand => true;

        public override int CustomHandAnimationState => 0;

        public override bool UseCustomAnimation => false;

        protected override void GetLocatorTransformation(HandSide hand, Vector3 worldAttachPosition, Quaternion worldAttachRotation,
            out Vector3 worldPosition, out Quaternion worldRotation)
        {
            worldPosition = _locator.position;
            worldRotation = _locator.rotation;
        }

        protected override void GetTransformationInHand(InteractionHand hand, out Vector3 worldPosition, out Quaternion worldRotation)
        {
            var handTransform = hand.transform;
            worldPosition = handTransform.position;
            worldRotation = handTransform.rotation;
        }
    }
}
