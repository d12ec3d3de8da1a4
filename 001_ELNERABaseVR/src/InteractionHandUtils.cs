using UnityEngine;

namespace ELNERA.BaseVR
{
	public static class InteractionHandUtils
	{
		/// <summary>
		/// Returns the object pose that brings the object's locator onto the hand locator. Scale is
		/// taken from lossyScale, so non-uniform scale affects the offset.
		/// </summary>
		public static void CalculateGrabTransformation(
			Vector3 worldHandLocatorPos, Quaternion worldHandLocatorRot,
			Transform objTransform,
			Vector3 worldObjectLocatorPos, Quaternion worldObjectLocatorRot,
			out Vector3 worldGrabPos, out Quaternion worldGrabRot
		)
		{
			/* Inputs:
			 * [worldHandLocatorPos, worldHandLocatorRot] The world position and rotation of the hand locator
			 * [objTransform] Transform of the GrabbableObject
			 * [worldObjectLocatorPos, worldObjectLocatorRot] World position and rotation of object's GrabTransform. If not existent, use object's origin.
			 */

			/* Idea: What is the desired position and rotation of the hand has to be aligned to the object?
			 * Two systems: target system T and hand system H.
			 * [worldHandTargetRotation]
			 * Represents H.x^ in T
			 * [worldHandTargetTranslation]
			 * Represents H.O in T
			 */

			// Backup object transforms
			Vector3 worldObjectPosition = objTransform.position;
			// The original rotation is only used to find the locator's rotation relative to the
			// object. The result uses the hand rotation instead.
			Quaternion worldObjectRot = objTransform.rotation;

			// Translation of grabbable object's locator in world space to the grabbable object's local space (as a direction)
			Vector3 objectDownDirection = objTransform.InverseTransformPoint( worldObjectLocatorPos );

			// Find rotation of world object child object's local space
			Quaternion localObjectRotation = Quaternion.Inverse( worldObjectRot ) * worldObjectLocatorRot;

			// Update world object rotation to overwrite hand locator rotation
			worldHandLocatorRot *= Quaternion.Inverse( localObjectRotation );

			// Kinda see world object (on an unscaled object) as a TRS matrix, where you can map world space to local space and only directional scaling will get applied and rotation won't.
			Matrix4x4 objTransformMatrixAfterTheRotationChange = Matrix4x4.TRS( worldObjectPosition, worldHandLocatorRot, objTransform.lossyScale );
			// Transform local grabbable object's locator position to world space. It's in world space that the transformation takes affect, not local space.
			// If you would just translate the local positions without matrix projection, it would create T^H = F^1T^H * ... (inverse of F times original)... oppossite of what we want
			worldObjectLocatorPos = objTransformMatrixAfterTheRotationChange.MultiplyPoint( objectDownDirection );

			// Find new target translation (locator world position - new scaled locator world position)
			Vector3 worldObjectTranslation = worldObjectLocatorPos - worldObjectPosition;
			// Overwrite hand locator's world position
			worldHandLocatorPos -= worldObjectTranslation;

			// Example: with identity rotations, unit scale, hand at (0,1,0), object at origin and
			// locator at (0,0.2,0), the grab position is (0,0.8,0).
			worldGrabPos = worldHandLocatorPos;
			worldGrabRot = worldHandLocatorRot;
		}
	}
}
