/*
 * Track of popup clips bound to an AxisTransform, holding the popup settings and the XRPopup
 * currently shown, which PopupClipProcessor assigns and clears.
 */
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    public class PopupTrack : ActionTrack<AxisTransform, PopupClip>
    {
        public XRPopup Popup { get; set; }
        
        [SerializeField]
        private PopupSettings _settings = new PopupSettings();

        public PopupSettings Settings
        {
            get => _settings; 
            set => _settings = value;
        }

        protected override void Internal_SetTarget(Component target)
        {
            base.Internal_SetTarget(target);
            
            // Settings still at zero position and rotation count as unset and are placed at the
            // target's position, turned 180 degrees around Y.
            if (_settings.Position.AlmostZero() && _settings.Rotation.AlmostZero())
            {
                _settings.Position = target.transform.position;
                _settings.Rotation = Quaternion.Euler(0, 180, 0);
            }
        }
    }
}
