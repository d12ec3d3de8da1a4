/*
 * Generic base that binds a drawer to one input component and edits the same member on several
 * instances at once. InitComponent finds the input and, if it supports undo, makes this drawer its
 * custom undo. OnActivate then snapshots every instance's value, sets the mixed-value flag, and
 * shows either the shared value or a default. That snapshot is the before-state for undo.
 * StoreCurrentValue refreshes it, and SaveUndo pairs it with a fresh read to build an undo action.
 * Any value change clears the mixed flag.
 */
using System;
using System.Linq;
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.XRProj
{
    public abstract class PropertyDrawer<TInput, TValue, TProperty> : MemberPropertyDrawer, ICustomPropertyUndo
        where TInput : Component
        where TProperty : MemberProperty
    {
        private object[] _savedValues;

        public TInput Input { get; private set; }
        public override Type PropertyType => Property.PropertyType;

        protected TProperty Property => (TProperty)base.Property;
        protected bool IsMultiValue { get; private set; }

        protected override void InitComponent()
        {
            // Rows are loaded while still inactive, so inactive children are searched too.
            Input = GetComponentInChildren<TInput>(true);
            if (Input is IUndoInput undoInput)
            {
                undoInput.CustomUndo = this;
            }

            InitInput(Input);
        }

        public override void OnActivate(object[] instances)
        {
            base.OnActivate(instances);

            // The array is sized to the instance list and filled by Instances index, so OnActivate
            // must run before StoreCurrentValue or SaveUndo.
            _savedValues = new object[instances.Length];
            GetValues(_savedValues);

            // Values 1, 1, 2 give multiValue true, and the input then shows GetDefaultInputValue
            // instead of the value of instances[0].
            var multiValue = !_savedValues.AllEquals();
            SetMultiValue(multiValue);
            SetInputValue(multiValue ? GetDefaultInputValue() : Property.Get(instances[0]));
        }

        public override bool CanHandle(InspectorProperty property) => property is TProperty;

        protected abstract void InitInput(TInput input);

        protected abstract TValue Internal_GetInputValue();
        protected abstract void Internal_SetInputValue(TValue value);

        protected virtual void SetMultiValue(bool multiValue) => IsMultiValue = multiValue;

        /// <summary>
        /// The cast throws if value is not a TValue.
        /// </summary>
        public sealed override void SetInputValue(object value) => Internal_SetInputValue((TValue)value);

        public sealed override object GetInputValue() => Internal_GetInputValue();

        protected override void OnValueChanged(object value)
        {
            base.OnValueChanged(value);
            SetMultiValue(false);
        }

        public virtual void StoreCurrentValue() => GetValues(_savedValues);

        private void GetValues(object[] values)
        {
            for (var i = 0; i < Instances.Length; i++)
            {
                values[i] = Property.Get(Instances[i]);
            }
        }

        public virtual CustomUndoActionDelegate SaveUndo()
        {
            // The copy lets the returned action keep this edit's before-values, even after later
            // StoreCurrentValue calls overwrite _savedValues.
            var oldValues = _savedValues.ToArray();
            var newValues = new object[oldValues.Length];
            GetValues(newValues);

            void OnUndo(UndoTask task)
            {
                // Undo puts back the values from before the edit, Do the edited ones; this mapping
                // and the one in Vector3CustomUndo must stay the same.
                var valuesToSet = task == UndoTask.Undo ? oldValues : newValues;
                for (var i = 0; i < Instances.Length; i++)
                {
                    Property.Set(Instances[i], valuesToSet[i]);
                }

                ReportValueChanged();
                // The mixed flag follows the restored values; undoing back to 1, 1, 2 shows mixed
                // again.
                SetMultiValue(!valuesToSet.AllEquals());
            }

            return OnUndo;
        }

        protected virtual TValue GetDefaultInputValue() => default;
    }
}
