/*
 * Edits a bool member with a toggle and writes each change to all instances. An indicator is shown
 * while the instances disagree, and unlike in the text drawers it stays visible regardless of
 * focus.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRProj
{
    public class TogglePropertyDrawer : PropertyDrawer<UndoToggle, bool, GenericProperty<bool>>
    {
        [SerializeField] private Graphic _multiValueIndicator;

        protected override bool Internal_GetInputValue() => Input.Value;

        protected override void InitInput(UndoToggle input)
        {
            // The lambda boxes the bool for OnValueChanged(object).
            input.onValueChanged.AddListener(value => OnValueChanged(value));
        }

        protected override void Internal_SetInputValue(bool value)
        {
            Input.Value = value;
        }
        
        protected override void SetMultiValue(bool multiValue)
        {
            base.SetMultiValue(multiValue);
            _multiValueIndicator.enabled = multiValue;
        }
    }
}
