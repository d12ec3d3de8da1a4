/*
 * Shows an int property as a dropdown whose options are the property's names, with the selected
 * index as the value. When several targets hold different values, the caption is overwritten with
 * the localized mixed-values text.
 */
using System.Linq;
using Cysharp.Threading.Tasks;
using ELNERA.Localization;
using TMPro;

namespace ELNERA.XRProj
{
    public class ComboBoxPropertyDrawer : PropertyDrawer<UndoDropDown, int, ComboBoxProperty>
    {
        protected override int Internal_GetInputValue()
        {
            return Input.Value;
        }

        protected override void InitInput(UndoDropDown input)
        {
            // The listener ignores the index it receives and reads Input.Value again.
            input.onValueChanged.AddListener(index => OnValueChanged(Internal_GetInputValue()));
        }

        public override void OnActivate(object[] instances)
        {
            // The option list is filled before the base activation runs, so the options exist
            // before anything is selected.
            Input.Input.options = Property.GetNames().Select(n => new TMP_Dropdown.OptionData(n)).ToList();
            base.OnActivate(instances);
        }

        protected override async void SetMultiValue(bool multiValue)
        {
            base.SetMultiValue(multiValue);

            // The caption is written one frame later, after the base call and the rest of this
            // frame have updated the dropdown.
            await UniTask.DelayFrame(1);

            UpdateMultiValue();
        }

        private void UpdateMultiValue()
        {
            if ( IsMultiValue )
                Input.Input.captionText.text = "{Text.Property.MixedValues}".GetLocalizedText();
        }

        protected override void Internal_SetInputValue(int value)
        {
            Input.Value = value;
            // The mixed text is written after the value, so it replaces the caption of the option
            // just selected.
            UpdateMultiValue();
        }
    }
}
