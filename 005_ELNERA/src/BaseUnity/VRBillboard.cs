/*
 * Rotates this object each frame relative to the main camera, which it looks up lazily. Disabled
 * UseCamera axes take the object's own coordinate, so with the defaults the camera direction stays
 * horizontal.
 */
using UnityEngine;

namespace ELNERA.BaseUnity
{
    public class VRBillboard : MonoBehaviour
    {
        private Transform _camera;
        
        [Tooltip("Use this if this object must look to some object other than the camera. In this case it will use the camera direction as the up vector")]
        public Transform LookAtTarget;
        
        public bool UseCameraXPos = true;
        public bool UseCameraYPos = false;
        public bool UseCameraZPos = true;
        
        [Tooltip("An offset to the final rotation")]
        public Vector3 Offset = Vector3.zero;

        private void Update()
        {
            if (_camera == null)
            {
                // The frame that finds the camera skips rotating; a missing camera is looked up
                // again next frame.
                _camera = Camera.main?.transform;
                return;
            }

            Vector3 lookAtPos = new Vector3(
                UseCameraXPos ? _camera.position.x : transform.position.x,
                UseCameraYPos ? _camera.position.y : transform.position.y,
                UseCameraZPos ? _camera.position.z : transform.position.z
            );

            Vector3 lookAtUpVector = lookAtPos - transform.position;

            Quaternion rotation;

            // With a target, the object faces it and the camera direction serves as up; otherwise
            // its forward axis points toward the camera.
            if (LookAtTarget != null)
            {
                rotation = Quaternion.LookRotation(LookAtTarget.position - transform.position, lookAtUpVector);
            }
            else
            {
                rotation = Quaternion.FromToRotation(Vector3.forward, lookAtUpVector);
            }

            // Offset is applied as Euler degrees in the object's local frame, after the aim.
            rotation *= Quaternion.Euler(Offset);
            transform.rotation = rotation;
        }
    }
}
