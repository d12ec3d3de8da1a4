/*
 * Inspector for a SpinClip that adds the spin fields and a nested arrow-data inspector, and keeps
 * a pooled SpinArrowGizmo in step with the arrow's Show flag. The gizmo is stored on the clip
 * itself, so whether one exists is read from the clip, not from the inspector. Init must run
 * first, since the Gizmo and Data accessors go through _spin.
 */
using ELNERA.XRProjBase;
using Zenject;

namespace ELNERA.XRProj {

    [InspectorFor(typeof(SpinClip))]
    public class SpinClipInspector : LoopableClipInspector {

        private SubInspectorProperty _arrowInspector;

        private SpinClip _spin;

        [Inject]
        private IXRPoolService _pool;

        private SpinArrowGizmo Gizmo {
            get => _spin.Gizmo;
            set => _spin.Gizmo = value;
        }

        private SpinArrowData Data => _spin.ArrowData;

        private SpinClip Cast(object instance) => (SpinClip)instance;

        /// <summary>
        /// Spawns or returns the gizmo when Show and the gizmo's presence disagree. It then
        /// refreshes any live gizmo with the clip's axis, inversion and arrow data.
        /// </summary>
        private void Update() {
            var consideredOn = Gizmo != null;
            var targetOn = Data.Show;

            if (consideredOn && !targetOn) {
                HideGizmo();
            }
            else if (!consideredOn && targetOn) {
                ShowGizmo();
            }

            if (Gizmo != null) {
                Gizmo.Refresh(_spin.Axis, _spin.Invert, Data);
            }
        }

        protected override void Internal_Build() {
            base.Internal_Build();

            AddProperty<NumberProperty>("Turns");
            var axisProperty = AddProperty<EnumProperty>("Axis", GetAxis, SetAxis);
            axisProperty.PropertyType = typeof(TransformAxis);
            // Axis names are shown as they are, not localized.
            axisProperty.LocalizeValues = false;
            AddProperty<GenericProperty<bool>>("Invert");
            AddProperty<Vector3Property>("InitialRotation", true);

            AddProperty(new ButtonProperty("UseCurrent", UseCurrentRotation));

            _arrowInspector = AddSubInspector<SpinArrowDataInspector>("ArrowData");
            _arrowInspector.Inline = false;
        }

        /// <summary>
        /// Copies the current Euler angles of each selected clip's track target into that clip's
        /// InitialRotation.
        /// </summary>
        private void UseCurrentRotation() {

            foreach (SpinClip c in Components) {
                var track = (SpinTrack)c.GetTrack();
                c.InitialRotation = track.Target.GetInspectorEulerAngles();
            }
        }
        
        private object GetAxis(object instance) => Cast(instance).Axis;

        private void SetAxis(object instance, object value) {
            var axis = (TransformAxis)value;
            Cast(instance).Axis = axis;
        }

        public override System.Type ComponentType { get; } = typeof(SpinClip);

        public override void Init(object component) {
            base.Init(component);
            // Only the first target is kept; gizmo handling follows that clip alone.
            _spin = (SpinClip)FirstTarget;
        }

        public override void Dispose() {
            // The gizmo goes back to the pool before the base teardown.
            HideGizmo();
            base.Dispose();
        }

        private void ShowGizmo() {
            Gizmo = _pool.Spawn<SpinArrowGizmo>();
            var track = (SpinTrack)_spin.GetTrack();
            Gizmo.SetTarget(track.Target);
        }

        private void HideGizmo() {
            if (Gizmo != null) {
                _pool.DisposeObject(Gizmo);
                Gizmo = null;
            }
        }
    }
}
