/*
 * Edits a Vector3 member with three per-axis fields, and tracks mixed values per axis instead of
 * for the whole vector. Each axis has its own Vector3CustomUndo, attached to that axis's field as
 * its undo handler. It writes only that component to the instances and sets the axis's mixed flag
 * when undo is applied. Axis edits go straight to the matching undo object, clear that axis's flag
 * and raise the change event. Indicators show per axis and hide while that axis's field is
 * focused.
 */
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRProj
{
    public class Vector3PropertyDrawer : PropertyDrawer<Vector3InputField, Vector3, Vector3Property>
    {
        [SerializeField] private Graphic _xMultiValueIndicator;
        [SerializeField] private Graphic _yMultiValueIndicator;
        [SerializeField] private Graphic _zMultiValueIndicator;
        private Graphic[] _indicators;
        private bool[] _multiValues;
        private Vector3CustomUndo[] _undos;

        protected override void InitInput(Vector3InputField input)
        {
            input.OnAxisValueChanged += OnAxisChanged;

            if (Property.HasLimits)
            {
                // Symmetric limits around zero: e.g. LimitRange 5 allows -5 to 5 in each field.
                input.SetIndividualInputLimitRange(-Property.LimitRange, Property.LimitRange);
            }

            _undos = new Vector3CustomUndo[3];
            _multiValues = new bool[3];
            _indicators = new[] { _xMultiValueIndicator, _yMultiValueIndicator, _zMultiValueIndicator };

            for (var i = 0; i < _undos.Length; i++)
            {
                // Copied so each callback closure keeps its own axis index instead of the shared
                // loop variable, which ends at 3.
                var index = i;
                var axis = (TransformAxis)i;
                var undoInput = (IUndoInput)input.GetInput(axis);
                undoInput.CustomUndo = _undos[i] = new Vector3CustomUndo(axis, Property, multi =>
                {
                    _multiValues[index] = multi;
                    ReportValueChanged();
                });
            }
        }

        private void OnAxisChanged(TransformAxis axis, float value)
        {
            var axisIndex = (int)axis;
            // Only the edited component is written, so the other axes keep each instance's own
            // values.
            _undos[axisIndex].ApplyValue(value);
            _multiValues[axisIndex] = false;
            ReportValueChanged();
        }

        public override void OnActivate(object[] instances)
        {
            // The per-axis flags are computed before base.OnActivate, whose SetInputValue call
            // reads them to decide which fields to blank.
            for (var i = 0; i < _undos.Length; i++)
            {
                _undos[i].SetInstances(instances);
                _multiValues[i] = _undos[i].CheckIsMultiValue();
            }

            base.OnActivate(instances);
        }

        protected override Vector3 Internal_GetInputValue()
        {
            return new Vector3(Input.GetValue(TransformAxis.X),
                               Input.GetValue(TransformAxis.Y),
                               Input.GetValue(TransformAxis.Z));
        }

        protected override void Internal_SetInputValue(Vector3 value)
        {
            for (var index = 0; index < _multiValues.Length; index++)
            {
                var axis = (TransformAxis)index;
                if (!_multiValues[index])
                {
                    Input.SetValue(axis, value[index]);
                }
                else
                {
                    // A mixed axis shows an empty field, set without notification so that no value
                    // is written.
                    Input.GetInput(axis).SetValueWithoutNotify(string.Empty);
                }
            }
        }

        private void Update()
        {
            for (var i = 0; i < _indicators.Length; i++)
            {
                _indicators[i].enabled = _multiValues[i] && !Input.GetInput((TransformAxis)i).Input.isFocused;
            }
        }
    }
}
