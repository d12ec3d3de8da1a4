/*
 * Reparents this object once at Start, optionally resetting its local position, rotation and scale
 * to identity values under the new parent.
 */
using UnityEngine;

namespace ELNERA.BaseUnity
{
    public class SetParent : MonoBehaviour
    {
        public Transform Parent;
        public bool SnapPosition = false;
        public bool SnapRotation = false;
        public bool SnapScale = false;

        private void Start()
        {
            if (transform.parent == Parent)
            {
                return;
            }

            // Assigning parent keeps the world pose; only the snaps below change it.
            transform.parent = Parent;

            if (SnapPosition)
            {
                transform.localPosition = Vector3.zero;
            }

            if (SnapRotation)
            {
                transform.localRotation = Quaternion.identity;
            }

            if (SnapScale)
            {
                transform.localScale = Vector3.one;
            }
        }
    }
}
