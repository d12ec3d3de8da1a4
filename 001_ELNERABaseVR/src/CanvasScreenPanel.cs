/*
 * Binds a UI panel to an injected CanvasScreen. A toggle shows or hides the screen and also
 * mirrors visibility changes made elsewhere. A button saves a snapshot and shows the saved path in
 * a toast.
 */
using ELNERA.Localization;
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using ELNERA.BaseUnity;

namespace ELNERA.BaseVR
{
    public class CanvasScreenPanel : MonoBehaviour
    {
        public Toggle VisibilityToggle;
        public Button ScreenshotButton;
        public Toast SavedToast;

        private CanvasScreen _screen;
        private bool _ignoreEvents;

        [Inject]
        public void Constructor(CanvasScreen screen)
        {
            _screen = screen;

            _screen.OnChangeVisibility.AddListener(VisibilityChange);

            VisibilityToggle.isOn = _screen.IsVisible;
            VisibilityToggle.onValueChanged.AddListener(SetVisibility);

            ScreenshotButton.onClick.AddListener(TakeScreenshot);
        }

        private void TakeScreenshot()
        {
            // Timestamp used to name the snapshot; hh is the 12-hour clock and the format has no
            // AM/PM part.
            var time = System.DateTime.Now.ToString("dd-MM-yyyy_hh-mm-ss.fff");
            
            var path = _screen.SaveSnapshot(time);
            
            SavedToast.Show(("{Text.ScreenshotSaved}:\n" + path).GetLocalizedText(true), 1f);
        }

        private void VisibilityChange(bool visible)
        {
            // Setting isOn raises onValueChanged; the flag makes SetVisibility ignore that echo so
            // it doesn't call Show or Hide a second time.
            _ignoreEvents = true;
            
            VisibilityToggle.isOn = visible;
            
            _ignoreEvents = false;
        }

        private void SetVisibility(bool visible)
        {   
            if(_ignoreEvents)
                return;
            
            if(visible)
                _screen.Show();
            else
                _screen.Hide();
        }
    }
}
