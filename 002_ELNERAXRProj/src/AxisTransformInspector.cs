/*
 * Builds an inspector for AxisTransform objects that edits local position, Euler rotation and
 * scale, plus a persisted freeze-scale flag and a button that zeroes the transform. Euler angles
 * are cached per inspected object, so the vector the user typed stays on screen rather than being
 * recomputed from the quaternion on every read. The cache is refreshed only when the Unity
 * transform reports hasChanged. Init fills the cache for every selected object, so it must run
 * before the property getters are used.
 */
using System.Collections.Generic;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using UnityEngine;
using Zenject;

namespace ELNERA.XRProj
{
    public static class AxisTransformEditorExtensions
    {
        /// <summary>
        /// Reads the stored quaternion back as Euler angles through
        /// MathUtils.GetFriendlyEulerAngles, which is the form the inspector shows.
        /// </summary>
        public static Vector3 GetInspectorEulerAngles(this AxisTransform axis)
        {
            return MathUtils.GetFriendlyEulerAngles(axis.LocalRotation);
        }
    }

    [InspectorFor(typeof(AxisTransform))]
    public class AxisTransformInspector : AutoInspector<AxisTransform>
    {
        /// <summary>
        /// Limit passed to SetLimitRange for the position, rotation and scale fields.
        /// </summary>
        private const float INPUT_MAX_VALUE = 9999999f;

        [Inject]
        private IUndoManager                  _undo;
        /// <summary>
        /// Maps each inspected object to its last shown Euler vector, boxed as object.
        /// </summary>
        private Dictionary<object, object> _eulerAngles;
        
        public override void Init(object component)
        {
            // Recreated on each Init, so entries for objects that are no longer inspected are
            // dropped.
            _eulerAngles = new Dictionary<object, object>();
            // Expects the selected components as an object array.
            foreach (var comp in (object[])component)
            {
                // Every selected object gets an entry here; GetInspectorEuler reads with the
                // indexer, which throws for a missing key.
                _eulerAngles[comp] = Internal_GetInspectorEuler(comp);
            }
            base.Init(component);
        }
        
        protected override void Internal_Build()
        {
            var pos   = AddProperty<Vector3Property>("LocalPosition");
            var euler = AddProperty<Vector3Property>("LocalEulerAngles", GetInspectorEuler, SetInspectorEuler);
            var scale = AddProperty<Vector3Property>("Scale", "LocalScale");
            
            AddSeparator();
            
            AddProperty<GenericProperty<bool>>("FreezeScale", GetFreeze, SetFreeze);
            AddProperty(new ButtonProperty("Zero", ResetTransform));

            euler.WatchChanges = true;
            pos.WatchChanges = true;
            scale.WatchChanges = true;

            euler.SetLimitRange(INPUT_MAX_VALUE);
            pos.SetLimitRange(INPUT_MAX_VALUE);
            scale.SetLimitRange(INPUT_MAX_VALUE);
        }
            
        /// <summary>
        /// Returns the cached vector unless transform.hasChanged is set, in which case it
        /// recomputes the vector first. Rotation to Euler is not unique, so a typed (190,0,0) could
        /// read back as an equivalent triple such as (350,180,180). The cache keeps the typed value
        /// until the transform is moved by something else.
        /// </summary>
        private object GetInspectorEuler(object instance)
        {
            var transform = Cast(instance).transform;
            if (transform.hasChanged)
            {
                _eulerAngles[instance] = Internal_GetInspectorEuler(instance);
                // Clearing the flag stops recomputation on later reads until the transform changes
                // again.
                transform.hasChanged = false;
            }
            return _eulerAngles[instance];
        }

        private object Internal_GetInspectorEuler(object instance)
        {
            return Cast(instance).GetInspectorEulerAngles();
        }
        
        /// <summary>
        /// Caches the typed vector, then writes the rotation and clears hasChanged, so the next
        /// read returns exactly what was typed rather than a reconverted triple.
        /// </summary>
        private void SetInspectorEuler(object instance, object value)
        {
            var newEuler      = (Vector3)value;
            _eulerAngles[instance] = newEuler;
            var axis        = Cast(instance);
            axis.LocalRotation = Quaternion.Euler(newEuler);
            axis.transform.hasChanged = false;
        }

        private void SetFreeze(object instance, object value)
        {
            Internal_SetFreeze((bool)value);
        }

        private void Internal_SetFreeze(bool value)
        {
            // Stored under one global PlayerPrefs key rather than per object, so the setting
            // applies to every AxisTransform and persists between sessions.
            PlayerPrefs.SetInt("FreezeScale", value ? 1 : 0);
        }

        private object GetFreeze(object instance)
        {
            return Internal_GetFreeze();
        }

        private bool Internal_GetFreeze()
        {
            return PlayerPrefs.GetInt("FreezeScale", 0) == 1;
        }

        /// <summary>
        /// Snapshots each target's transform, zeroes it using the freeze flag, and records the
        /// command only when EndEdition returns true. All commands share one undo group, so a
        /// single undo reverts the whole selection.
        /// </summary>
        private void ResetTransform()
        {
            // The using declaration keeps the group open until the method returns, after every
            // instance has been handled.
            using var _ = _undo.BeginGroupScope();
            IterateInstances(target =>
            {
                var cmd = new TransformCommand(target.transform);
                target.Zero(Internal_GetFreeze());
                if (cmd.EndEdition())
                {
                    _undo.AddCommand(cmd);
                }
            });
        }
    }
}
