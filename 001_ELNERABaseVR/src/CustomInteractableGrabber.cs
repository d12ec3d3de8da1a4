/*
 * Base for components that decide where a grabbed object sits in a hand.
 * CalculateGrabTransformation first asks the subclass for the hand's attach pose, then for the
 * object's locator pose for that hand side. It then solves for the object pose that puts the
 * locator onto the attach pose, using the hand model's local scale.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace ELNERA.BaseVR
{
    public abstract class CustomInteractableGrabber : MonoBehaviour
    {
        public abstract bool UseCustomAnimation { get; }
        public abstract bool HideHand { get; }
        public abstract int CustomHandAnimationState { get; }
        public abstract float GripOpening { get; }

        public void CalculateGrabTransformation(Transform targetTransform, InteractionHand hand,
            out Vector3 worldPosition, out Quaternion worldRotation)
        {
            GetTransformationInHand(hand, out var handWorldPosition, out var handWorldRotation);
            GetLocatorTransformation(hand.HandSide, handWorldPosition, handWorldRotation, 
                out var worldAttachPosition, out var worldAttachRotation);
            var handModelScale = hand.Controller.HandModel.transform.localScale;

            GetTransformationSoThatContentAppearsAt(targetTransform, handModelScale, worldAttachPosition, worldAttachRotation, 
                handWorldPosition, handWorldRotation, out worldPosition, out worldRotation);
        }

        protected abstract void GetLocatorTransformation(HandSide hand, Vector3 worldAttachPosition,
            Quaternion worldAttachRotation, out Vector3 worldPosition, out Quaternion worldRotation);

        protected abstract void GetTransformationInHand(InteractionHand hand, out Vector3 worldPosition,
            out Quaternion worldRotation);

        /// <summary>
        /// Finds a pose for transform such that content, a world position and rotation attached to
        /// it, ends up at target. The content's offset is taken in the transform's local space. The
        /// new rotation is target times the inverse local rotation, and the position is target
        /// minus that offset, rotated and scaled. Example: local offset (0, 0, 0.1), scale 1 and
        /// identity target rotation give target minus (0, 0, 0.1). The transform itself is not
        /// moved.
        /// </summary>
        public static void GetTransformationSoThatContentAppearsAt(Transform transform, Vector3 scale, Vector3 contentPosition,
            Quaternion contentRotation, Vector3 targetPosition, Quaternion targetRotation,
            out Vector3 position, out Quaternion rotation)
        {
            // Save original position and rotation
            Vector3 originalPosition = transform.position;
            Quaternion originalRotation = transform.rotation;

            // Set targeted position and rotation to this transform
            Vector3 targetPositionInThisSpace = transform.InverseTransformPoint(contentPosition);
            Quaternion rotationInThisSpace = Quaternion.Inverse(originalRotation) * contentRotation;

            targetRotation *= Quaternion.Inverse(rotationInThisSpace);
            rotation = targetRotation;
            var rotationToCompare = Matrix4x4.TRS(originalPosition, rotation, scale);
            contentPosition = rotationToCompare.MultiplyPoint(targetPositionInThisSpace);
            Vector3 difference = contentPosition - originalPosition;

            // Subtract the difference between the new position calculated and the target position
            // to get the correct position
            targetPosition -= difference;
            position = targetPosition;
        }
    }
}
