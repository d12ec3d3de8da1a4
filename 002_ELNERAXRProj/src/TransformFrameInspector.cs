/*
 * Inspects transform keyframes, where position, rotation and scale each sit beside a flag that
 * enables them, plus ease-in and ease-out toggles. All are bound through getter/setter pairs that
 * read the frame's transform data. A button copies the current local transform of the object
 * animated by the frame's track into every selected frame. It records one undoable command per
 * frame inside a single undo group, and is enabled only when the frame resolves to a target.
 */
using ELNERA.XRProjBase;
using UnityEngine;
using Zenject;

namespace ELNERA.XRProj {

    [InspectorFor(typeof(TransformFrame))]
    public class TransformFrameInspector : AutoInspector<TransformFrame> {

        private IUndoManager _undoManager;

        /// <summary>
        /// Zenject calls this to supply the undo manager that UseCurrent relies on.
        /// </summary>
        [Inject]
        public void Constructor(IUndoManager undoManager) {
            _undoManager = undoManager;
        }

        protected override void Internal_Build() {

            AddProperty<GenericProperty<bool>>("UsePosition", GetUsePos, SetUsePos);
            AddProperty<Vector3Property>("Position", GetPos, SetPos, true);

            AddProperty<GenericProperty<bool>>("UseRotation", GetUseRot, SetUseRot);
            AddProperty<Vector3Property>("Rotation", GetRotation, SetRotation, true);

            AddProperty<GenericProperty<bool>>("UseScale", GetUseScale, SetUseScale);
            AddProperty<Vector3Property>("Scale", GetScale, SetScale, true);

            AddProperty<GenericProperty<bool>>("EaseIn", GetEaseIn, SetEaseIn);
            AddProperty<GenericProperty<bool>>("EaseOut", GetEaseOut, SetEaseOut);

            AddProperty(new ButtonProperty("UseCurrent", UseCurrent, CanUseCurrent));
        }

        /// <summary>
        /// Setters unbox the incoming value, so it must be exactly bool or Vector3 as bound, or the
        /// cast throws.
        /// </summary>
        private object GetEaseIn(object instance) => GetData(instance).EaseIn;
        private void SetEaseIn(object instance, object value) => GetData(instance).EaseIn = (bool)value;

        private object GetEaseOut(object instance) => GetData(instance).EaseOut;
        private void SetEaseOut(object instance, object value) => GetData(instance).EaseOut = (bool)value;

        private object GetPos(object instance) => GetData(instance).Position;
        private void SetPos(object instance, object value) => GetData(instance).Position = (Vector3)value;

        private object GetUsePos(object instance) => GetData(instance).UsePosition;
        private void SetUsePos(object instance, object value) => GetData(instance).UsePosition = (bool)value;

        private object GetRotation(object instance) => GetData(instance).Rotation;
        private void SetRotation(object instance, object value) => GetData(instance).Rotation = (Vector3)value;

        private object GetUseRot(object instance) => GetData(instance).UseRotation;
        private void SetUseRot(object instance, object value) => GetData(instance).UseRotation = (bool)value;

        private object GetScale(object instance) => GetData(instance).Scale;
        private void SetScale(object instance, object value) => GetData(instance).Scale = (Vector3)value;

        private object GetUseScale(object instance) => GetData(instance).UseScale;
        private void SetUseScale(object instance, object value) => GetData(instance).UseScale = (bool)value;

        /// <summary>
        /// False when the instance does not cast to a frame, which disables the button.
        /// </summary>
        private bool CanUseCurrent(object instance) => GetTarget(instance) != null;

        private void UseCurrent() {
            // The group scope wraps every per-frame command so they can be undone together.
            using (_undoManager.BeginGroupScope()) {

                foreach (var c in Components) {
                    var data = GetData(c);
                    // Old values are captured before any change so Undo can restore them, and each
                    // loop pass gets its own captured copies.
                    var oldPos = data.Position;
                    var oldRot = data.Rotation;
                    var oldScale = data.Scale;

                    var target = GetTarget(c);
                    var newPos = target.LocalPosition;
                    var newRot = target.GetInspectorEulerAngles();
                    var newScale = target.LocalScale;

                    void SetData(Vector3 pos, Vector3 euler, Vector3 scale) {
                        data.Position = pos;
                        data.Rotation = euler;
                        data.Scale = scale;
                    }

                    void Execute() => SetData(newPos, newRot, newScale);

                    void Undo() => SetData(oldPos, oldRot, oldScale);

                    // Example: a frame at (0,0,0) with a target at (1,2,3) gets Position (1,2,3)
                    // from Execute, and Undo puts back (0,0,0).
                    _undoManager.AddCommand(Execute, Undo, true);
                }
            }
        }

        /// <summary>
        /// Requires the instance to be a frame, since the cast result is dereferenced directly.
        /// </summary>
        private TransformData GetData(object instance) {
            var frame = Cast(instance);
            return frame.Data;
        }

        /// <summary>
        /// Follows frame to clip to track and casts the track's target to AxisTransform, returning
        /// null only when no frame is cast.
        /// </summary>
        private AxisTransform GetTarget(object instance) {
            var frame = Cast(instance);

            if (frame == null) {
                return null;
            }

            var clip = frame.GetClip();
            var track = clip.GetTrack();
            return (AxisTransform)track.Target;
        }
    }
}
