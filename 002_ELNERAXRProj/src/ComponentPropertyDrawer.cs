/*
 * Edits a Component reference through a ComponentInput set up with the property's type and its
 * AllowNullValues setting. When targets hold different values, the name text shows the localized
 * mixed-values text. That text is written after setting the value and after switching the
 * multi-value state, so it replaces the name shown by either step.
 */
using System.Diagnostics.CodeAnalysis;
using ELNERA.Localization;
using Sirenix.Utilities;
using UnityEngine;

namespace ELNERA.XRProj
{
    [SuppressMessage("Performance", "UNT0006:Incorrect message signature")]
    public class ComponentPropertyDrawer : PropertyDrawer<ComponentInput, Component, ComponentProperty>
    {
        protected override Component Internal_GetInputValue()
        {
            return Input.Value;
        }

        protected override void InitInput(ComponentInput input)
        {
            input.Init(PropertyType);
            input.AllowNullValues = Property.AllowNullValues;
            input.OnChangeValue += OnValueChanged;
        }

        protected override void Internal_SetInputValue(Component value)
        {
            Input.Value = value;
            UpdateMultiValue();
        }

        protected override void SetMultiValue(bool multiValue)
        {
            base.SetMultiValue(multiValue);

            UpdateMultiValue();
        }

        private void UpdateMultiValue()
        {
            if ( IsMultiValue )
                Input.NameText.text = "{Text.Property.MixedValues}".GetLocalizedText();
        }
    }
}
