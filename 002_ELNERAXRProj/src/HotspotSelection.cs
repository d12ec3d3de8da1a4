/*
 * Highlights the hotspot's teleport point while the hotspot is selected and clears the highlight
 * on deselection.
 */
using ELNERA.BaseVR;
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
    [RequireComponent(typeof(Hotspot))]
    public class HotspotSelection : MonoBehaviour, ISelectable
    {
        private TeleportPoint _point;

        public TeleportPoint Point
        {
            get
            {
                // Found among the children on first use and cached; the search repeats while no
                // TeleportPoint exists.
                if (_point == null)
                {
                    _point = GetComponentInChildren<TeleportPoint>();
                }
                return _point;
            }
        }

        public void OnSelected()
        {
            Point.SetHighlighted(true);
        }

        public void OnDeselected()
        {
            Point.SetHighlighted(false);
        }
    }
}
