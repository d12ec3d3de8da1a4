/*
 * Grabber whose hand pose comes from a hand state or a custom animation index. The hand stays
 * visible, and the attach point is requested from the hand for that state and grip opening.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace ELNERA.BaseVR
{
    public abstract class CustomAnimationGrabber : CustomInteractableGrabber
    {
        [SerializeField]
        [FormerlySerializedAs("_customHandAnimationState")]
        private HandState _handAnimation = HandState.GenericGrip;

        [SerializeField]
        private int _customAnimation;

        [SerializeField]
        private float _gripOpeningInCm;

        public override bool HideHand => false;

        /// <summary>
        /// Custom selects the raw _customAnimation index; any other state passes its own enum
        /// value.
        /// </summary>
        public override int CustomHandAnimationState => IsCustom() ? _customAnimation : (int)_handAnimation;

        public override bool UseCustomAnimation => true;

        public override float GripOpening => _gripOpeningInCm;

        protected override void GetTransformationInHand(InteractionHand hand, out Vector3 worldPosition, out Quaternion worldRotation)
        {
            hand.GetAttachTransformation(CustomHandAnimationState, GripOpening, out worldPosition, out worldRotation);
        }

        /// <summary>
        /// Zeroes the rotation so the bounds follow the object's own axes, then stores the size
        /// along axis (0 x, 1 y, 2 z) times 100 and restores the rotation. Example: a size of 0.04
        /// gives 4.
        /// </summary>
        public void Editor_CalculateOpening(int axis)
        {
            var originalRotation = transform.rotation;
            transform.rotation = Quaternion.identity;
            var myBounds = transform.CalculateRenderBounds();
            _gripOpeningInCm = myBounds.size[axis] * 100f;
            transform.rotation = originalRotation;
        }

        private bool IsCustom()
        {
            return _handAnimation == HandState.Custom;
        }
    }
}
