/*
 * Adapts a Toggle to the UndoInput base, re-raising its changes through onValueChanged and
 * recording undo on each user change.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ELNERA.XRProj
{
    [RequireComponent(typeof(Toggle))]
    public class UndoToggle : UndoInput<bool, Toggle>
    {
        public Toggle.ToggleEvent onValueChanged { get; } = new Toggle.ToggleEvent();

        protected override void Awake()
        {
            base.Awake();

            Input.onValueChanged.AddListener(new UnityAction<bool>(this.ValueChange));
        }

        protected override bool GetValue()
        {
            return Input.isOn;
        }

        protected override void Internal_SetValueWithoutNotify(bool value)
        {
            Input.SetIsOnWithoutNotify(value);
        }

        private void ValueChange(bool value)
        {
            this.onValueChanged.Invoke(value);

            // A toggle that has just switched to value was !value before, and that earlier state
            // is what gets saved.
            this.SaveUndo(!value);
        }

        /// <summary>
        /// Raises onValueChanged after the base call, so listeners also hear about forced values.
        /// </summary>
        protected override void ForceInput(bool value)
        {
            base.ForceInput(value);

            this.onValueChanged.Invoke(value);
        }
    }
}
