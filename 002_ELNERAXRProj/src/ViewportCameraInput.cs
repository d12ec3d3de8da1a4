/*
 * Camera input for the scene viewport on top of MonitorCameraInput. It registers Viewport-scoped
 * hotkeys for framing the selection and for Alt plus mouse pan, zoom and orbit, and swaps the
 * cursor while a gesture runs. Input is processed only when the base class allows it and
 * PointerManager grants this object the pointer, and the cursor is released when usage ends.
 */
using ELNERA.BaseUnity;
using ELNERA.Utilities;
using UnityEngine;
using Zenject;

namespace ELNERA.XRProj
{
    [RequireComponent(typeof(NavigationCamera))]
    public class ViewportCameraInput : MonitorCameraInput
    {
        public Texture2D ZoomCursor;
        public Texture2D OrbitCursor;
        public Texture2D PanCursor;
        
        public bool AllowSelection { get; set; } = true;

        private IHotkeyManager _hotkeys;
        private ISelectionManager _selectionManager;

        [Inject]
        public void Constructor(IHotkeyManager hotkeys, ISelectionManager selection)
        {
            _hotkeys = hotkeys;
            _selectionManager = selection;
            _hotkeys.RegisterCommand("FrameSelection", "Viewport", true, FrameSelection, KeyCode.F);
            // Pan, Zoom and Orbit are registered with a null action; only FrameSelection gets a
            // callback.
            _hotkeys.RegisterCommand("Pan", "Viewport", true, null, KeyCode.Mouse2, HotkeyFlags.Alt);
            _hotkeys.RegisterCommand("Zoom", "Viewport", true, null, KeyCode.Mouse1, HotkeyFlags.Alt);
            _hotkeys.RegisterCommand("Orbit", "Viewport", true, null, KeyCode.Mouse0, HotkeyFlags.Alt);
        }

        /// <summary>
        /// Update does nothing here; CameraViewport drives input from its LateUpdate through
        /// ProcessInputs.
        /// </summary>
        protected override void Update() { }

        protected override bool CanProcess() => base.CanProcess() && PointerManager.CanUse(this);

        protected override void Zoom(Command cmd)
        {
            // Each gesture claims the pointer with its own cursor before running the base
            // behaviour.
            PointerManager.Use(this, ZoomCursor);
            base.Zoom(cmd);
        }

        protected override void Orbit(Command cmd)
        {
            PointerManager.Use(this, OrbitCursor);
            base.Orbit(cmd);
        }

        protected override void Pan(Command cmd)
        {
            PointerManager.Use(this, PanCursor);
            base.Pan(cmd);
        }
        
        protected override void OnUsageEnd()
        {
            base.OnUsageEnd();
            PointerManager.ReleaseCursor(this);
        }

        private void FrameSelection()
        {
            var selected = _selectionManager.Selected;
            
            // Nothing happens with a null or empty selection.
            if (!selected.IsNullOrEmpty())
                Navigation.FrameObjects(selected);
        }
    }
}
