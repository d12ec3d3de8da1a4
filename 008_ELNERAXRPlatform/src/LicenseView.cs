/*
 * Base for license screens. Each has a string Id matched by LicenseManagerUI.SetView, a
 * back-reference to that manager, and Show and Hide delegated to a DisplayGroup fetched on first
 * use.
 */
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.XRPlatform {
    [RequireComponent(typeof(DisplayGroup))]
    public abstract class LicenseView : MonoBehaviour {
        private DisplayGroup _display;
        
        private DisplayGroup Display {
            get {
                if (_display == null) {
                    _display = GetComponent<DisplayGroup>();
                }

                return _display;
            }
        }

        public abstract string Id { get; }
        
        public LicenseManagerUI Manager { get; set; }
        
        public virtual void Show() {
            Display.Show();
        }
        
        public virtual void Hide() {
            Display.Hide();
        }
    }
}
