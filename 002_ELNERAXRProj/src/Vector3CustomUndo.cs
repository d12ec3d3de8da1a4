/*
 * Provides undo for one axis of a Vector3 property across several instances. SetInstances must run
 * first: it sizes the stored-values array, which StoreCurrentValue and CheckIsMultiValue fill with
 * that axis's component of each vector. SaveUndo pairs the stored values with a fresh read. The
 * returned action writes one of the two sets back, changing only that axis, then reports through
 * the callback whether the result is mixed.
 */
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
    public class Vector3CustomUndo : ICustomPropertyUndo
    {
        private readonly TransformAxis _axis;
        private readonly Vector3Property _property;
        private object[] _instances;
        private object[] _storedValues;
        private readonly System.Action<bool> _onApplyUndo;

        public bool CheckIsMultiValue()
        {
            // This also overwrites the stored snapshot, so it has the same effect as
            // StoreCurrentValue.
            GetValues(_storedValues);
            return !_storedValues.AllEquals();
        }

        public Vector3CustomUndo(TransformAxis axis, Vector3Property property, System.Action<bool> onApplyUndo)
        {
            _axis = axis;
            _property = property;
            _onApplyUndo = onApplyUndo;
        }

        public void SetInstances(object[] instances)
        {
            _instances = instances;
            _storedValues = new object[_instances.Length];
        }

        public void StoreCurrentValue() => GetValues(_storedValues);

        private void GetValues(object[] values)
        {
            for (var i = 0; i < _instances.Length; i++)
            {
                var vector = (Vector3)_property.Get(_instances[i]);
                // (int)_axis indexes the vector, so it must be 0, 1 or 2; axis 1 of (4, 5, 6)
                // stores 5.
                values[i] = vector[(int)_axis];
            }
        }

        private void SetValues(object[] values)
        {
            for (var i = 0; i < _instances.Length; i++)
            {
                var vector = (Vector3)_property.Get(_instances[i]);
                // The values are the boxed floats that GetValues produced, and the cast unboxes
                // them.
                vector[(int)_axis] = (float)values[i];
                _property.Set(_instances[i], vector);
            }
        }

        public CustomUndoActionDelegate SaveUndo()
        {
            var oldValues = _storedValues.ToArray();
            var newValues = new object[oldValues.Length];
            GetValues(newValues);

            void OnUndo(UndoTask task)
            {
                // The Undo and Do mapping matches the one in PropertyDrawer.SaveUndo.
                var valuesToSet = task == UndoTask.Undo ? oldValues : newValues;
                SetValues(valuesToSet);
                _onApplyUndo(!valuesToSet.AllEquals());
            }

            return OnUndo;
        }

        /// <summary>
        /// Sets the same component on every instance without touching the snapshot.
        /// </summary>
        public void ApplyValue(float value)
        {
            foreach (var instance in _instances)
            {
                var vector = (Vector3)_property.Get(instance);
                vector[(int)_axis] = value;
                _property.Set(instance, vector);
            }
        }
    }
}
