/*
 * Shows an enum member as a dropdown whose option index equals the value's position in
 * Enum.GetValues, and writes the chosen value to every selected instance. While the instances
 * disagree, the caption is replaced by a localized mixed-values placeholder.
 */
using System;
using Cysharp.Threading.Tasks;
using ELNERA.Localization;

namespace ELNERA.XRProj
{
    public class EnumPropertyDrawer : PropertyDrawer<UndoDropDown, Enum, EnumProperty>
    {
        private Array _enumValues;

        protected override void InitInput(UndoDropDown input)
        {
            // Cached once so that Internal_GetInputValue and Internal_SetInputValue translate
            // between dropdown index and enum value in the same order.
            _enumValues = Enum.GetValues(Property.PropertyType);
            input.Input.SetEnumOptions(Property.PropertyType, Property.LocalizeValues);

            input.onValueChanged.AddListener(index => OnValueChanged(Internal_GetInputValue()));
        }

        protected override Enum Internal_GetInputValue()
        {
            return (Enum) _enumValues.GetValue(Input.Value);
        }

        protected override void Internal_SetInputValue(Enum value)
        {
            // Linear search for the value's position; e.g. for values A, B, C and value C the
            // index is 2.
            var index = 0;
            foreach (var enumValue in _enumValues)
            {
                if (Equals(enumValue, value))
                {
                    break;
                }

                index++;
            }

            Input.SetValueWithoutNotify(index);
            UpdateMultiValue();
        }

        protected override async void SetMultiValue(bool multiValue)
        {
            base.SetMultiValue(multiValue);
            // The mixed-values caption is applied again one frame later. The method is async void,
            // so callers do not wait for this second update.
            await UniTask.DelayFrame(1);
            UpdateMultiValue();
        }

        private void UpdateMultiValue()
        {
            if (IsMultiValue)
            {
                Input.Input.captionText.text = "{Text.Property.MixedValues}".GetLocalizedText();
            }
        }
    }
}
