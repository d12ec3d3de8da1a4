/*
 * Wraps a TMP_Dropdown as an undoable integer input. User selections are sent on through this
 * class's own onValueChanged, and then an undo step is saved. Values set from code go in without a
 * notification. ForceInput raises this class's event again, so listeners also see forced values.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace ELNERA.XRProj
{
    [RequireComponent(typeof(TMP_Dropdown))]
    public class UndoDropDown : UndoInput<Int32, TMP_Dropdown>
    {
        public TMP_Dropdown.DropdownEvent onValueChanged { get; } = new TMP_Dropdown.DropdownEvent();

        protected override void Awake()
        {
            base.Awake();
            Input.onValueChanged.AddListener(OnValueChanged);
        }

        private void OnValueChanged(Int32 selected)
        {
            onValueChanged.Invoke(selected);
            // Listeners get the new selection before the undo step is saved.
            Internal_SaveUndo();
        }

        protected override void Internal_SetValueWithoutNotify(Int32 value)
        {
            Input.SetValueWithoutNotify(value);
            // The value is set without a notification, and the caption is refreshed to show the
            // new option.
            Input.RefreshShownValue();
        }

        protected override Int32 GetValue()
        {
            return Input.value;
        }

        protected override void ForceInput(Int32 value)
        {
            base.ForceInput(value);
            // Listeners of this wrapper's event, such as AxisLimitPanel's mode handler, are told
            // about the forced value.
            onValueChanged.Invoke(value);
        }
    }
}
