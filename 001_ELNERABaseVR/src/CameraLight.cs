/*
 * Parents this object to the main camera once one exists and zeroes its local position and
 * rotation so it follows the view.
 */
using UnityEngine;

namespace ELNERA.BaseVR
{
    public class CameraLight : MonoBehaviour
    {
        bool _init;
        private void Update()
        {
            if (_init)
            {
                return;
            }
            var camera = Camera.main;
            // Retried each frame until a main camera appears; after that _init skips all work.
            if (camera != null)
            {
                _init = true;
                transform.parent = camera.transform;
                transform.localPosition = Vector3.zero;
                transform.localRotation = Quaternion.identity;
            }
        }
    }
}
