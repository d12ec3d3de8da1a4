/*
 * A hidden library object that tags its GameObject so it can't be a teleport target and raises
 * OnToggle with true when the component is enabled and false when it is disabled. Center resets
 * its local position and rotation, and Invert turns it half a turn about its own up axis.
 */
using System;
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    [LibraryId("CutPlane")]
    public class CutPlane : LibraryObject
    {
        public event Action<bool> OnToggle;

        private ClipArea _clipArea;
        public ClipArea Area
        {
            get
            {
                // Looks up the ClipArea once and caches it; if none is attached, the lookup runs
                // again on each access.
                if (_clipArea == null)
                    _clipArea = GetComponent<ClipArea>();

                return _clipArea;
            }
        }

        public override bool IsHidden => true;

        private void Awake()
        {
            tag = BaseVR.Tags.DontTeleport;
        }

        private void OnEnable()
        {
            OnToggle?.Invoke(true);
        }

        private void OnDisable()
        {
            OnToggle?.Invoke(false);
        }

        public void Center()
        {
            MoveTo(Vector3.zero, Quaternion.identity);
        }

        public void Invert()
        {
            transform.rotation *= Quaternion.Euler(0, 180, 0);
        }

        private void MoveTo(Vector3 position, Quaternion rotation)
        {
            transform.localPosition = position;
            transform.localRotation = rotation;
        }
    }
}
