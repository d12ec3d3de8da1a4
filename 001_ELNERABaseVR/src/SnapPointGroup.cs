/*
 * Collects snap points, taking them from children when AutoCreateSnapList is set. It relays each
 * point's object grab and release events tagged with that snap point, and offers bulk enable and
 * snap, an all-snapped check and lookup by object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.BaseVR
{
    public class SnapPointGroup : MonoBehaviour
    {
        public List<InteractableSnapPoint> SnapPoints = new List<InteractableSnapPoint>();
        public bool AutoCreateSnapList = true;

        public event Action<InteractableSnapPoint> OnGrabbed;
        public event Action<InteractableSnapPoint> OnRelease;

        private void Awake()
        {
            if (AutoCreateSnapList)
            {
                // Replaces any list set in the inspector.
                SnapPoints = GetComponentsInChildren<InteractableSnapPoint>().ToList();
            }

            foreach (InteractableSnapPoint snapPoint in SnapPoints)
            {
                // Each iteration has its own foreach variable, so every handler reports its own
                // snap point.
                snapPoint.InteractableObjRef.OnGrabbed += hand => OnGrabbedEvent(snapPoint);
                snapPoint.InteractableObjRef.OnReleased += hand => OnReleaseEvent(snapPoint);
            }
        }

        public void EnableAll(bool enable)
        {
            foreach (BaseSnapPoint snapPoint in SnapPoints)
            {
                // Each assignment sends its snap point's buffered enable RPC.
                snapPoint.IsEnabled = enable;
            }
        }

        private void OnGrabbedEvent(InteractableSnapPoint snapPoint)
        {
            OnGrabbed?.Invoke(snapPoint);
        }

        private void OnReleaseEvent(InteractableSnapPoint snapPoint)
        {
            OnRelease?.Invoke(snapPoint);
        }

        public void SnapAll(bool tween = false)
        {
            foreach (InteractableSnapPoint snapPoint in SnapPoints)
            {
                // Each point broadcasts its own snap RPC, whoever owns the target.
                snapPoint.Snap(tween);
            }
        }

        public bool AllToolsSnapped()
        {
            // Returns false early when IsEmpty reports the list as empty. Otherwise it returns
            // true only when every point has IsSnapped.
            if (SnapPoints.IsEmpty())
                return false;
            foreach (InteractableSnapPoint snapPoint in SnapPoints)
            {
                if (!snapPoint.IsSnapped)
                {
                    return false;
                }
            }

            return true;
        }

        public InteractableSnapPoint GetSnapPointByInteractableRef(InteractableObject interactableRef)
        {
            foreach (InteractableSnapPoint snapPoint in SnapPoints)
            {
                // Returns the first matching point, or null when none matches.
                if (snapPoint.InteractableObjRef == interactableRef)
                {
                    return snapPoint;
                }
            }

            return null;
        }
    }
}
