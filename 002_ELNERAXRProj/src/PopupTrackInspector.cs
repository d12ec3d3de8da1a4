/*
 * Inspects popup tracks and keeps a pooled popup shown while a track is edited. On init, a single
 * target with no popup gets one from the pool, shown with the track's target and settings. A
 * nested settings inspector reads target and popup lazily through delegates. On dispose, the popup
 * goes back to the pool unless the player's current time lies inside one of the track's clips.
 */
using ELNERA.XRProjBase;
using System.Linq;
using Zenject;

namespace ELNERA.XRProj {

    [InspectorFor(typeof(PopupTrack))]
    public class PopupTrackInspector : AutoInspector<PopupTrack> {

        [Inject]
        private IXRPoolService _pool;

        [Inject]
        private IAnimationPlayer _player;

        [Inject]
        private TransformGizmoHandler _gizmos;

        private PopupSettingsInspector _settings;

        private Battlehub.RTHandles.BaseHandle _handle;

        private bool _usingGizmo;

        private XRPopup Popup {
            get => FirstTarget == null ? null : FirstTarget.Popup;
            set => FirstTarget.Popup = value;
        }

        public override void Init(object component) {
            base.Init(component);

            // With several targets selected, no popup is spawned here.
            if (Popup == null && !HasMultipleTargets) {
                Popup = _pool.Spawn<XRPopup>();
                Popup.Show(FirstTarget.Target, FirstTarget.Settings);
            }
        }

        protected override void Internal_Build() {
            AddSubInspector<PopupSettingsInspector>("Settings", null, PostSetup).Inline = true;
        }

        private void PostSetup(PopupSettingsInspector inspector) {
            _settings = inspector;
            // Delegates are read at call time, so the settings inspector sees a popup assigned or
            // cleared later.
            inspector.Setup(() => FirstTarget.Target, () => FirstTarget.Popup);
        }

        public override void Dispose() {
            var time = _player.Time;
            var inRange = FirstTarget.Clips.Any(c => c.Contains(time));

            if (Popup != null && !inRange) {
                _pool.DisposeObject(Popup);
                Popup = null;
            }

            _settings.Dispose();
            base.Dispose();
        }
    }
}
