/*
 * Edits a float or int range property with a slider paired with a text field, and both drive the
 * same value. Slider moves are reported directly. Typed text is parsed, clamped to the slider
 * range and reported, then pushed into the slider without notify. Update copies the slider value
 * back into the text whenever the field is not focused, and blanks the text for mixed values.
 * _ignoreStore blocks StoreCurrentValue during these programmatic writes, so the undo snapshot
 * keeps the value from before the user's edit.
 */
using System.Globalization;
using ELNERA.BaseUnity;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRProj
{
    public class SliderPropertyDrawer : PropertyDrawer<UndoSlider, float, SliderProperty>
    {
        private UndoInputField _textInput;
        private bool _ignoreStore;
        [SerializeField] private Graphic _textMultiValueIndicator;

        protected override void InitComponent()
        {
            // This must run before base.InitComponent, because that calls InitInput, which wires
            // _textInput.
            _textInput = GetComponentInChildren<UndoInputField>(true);
            _textInput.CustomUndo = this;
            base.InitComponent();
        }

        protected override float Internal_GetInputValue() => _textInput.Value.ParseFloatIgnoreCulture();

        protected override void InitInput(UndoSlider input)
        {
            input.minValue = Property.Min;
            input.maxValue = Property.Max;
            // Only IntSliderProperty makes the slider snap to whole numbers.
            input.Input.wholeNumbers = Property is IntSliderProperty;

            input.onValueChanged.AddListener(OnSliderValueChanged);
            _textInput.onValueChanged.AddListener(OnTextValueChanged);
        }

        private void OnTextValueChanged(string text)
        {
            if (TryGetTextValue(out var value))
            {
                OnValueChanged(value);
                _ignoreStore = true;
                Input.SetValueWithoutNotify(value);
                _ignoreStore = false;
            }
        }

        private void OnSliderValueChanged(float value)
        {
            OnValueChanged(value);
        }

        protected override void Internal_SetInputValue(float value)
        {
            if (IsMultiValue)
            {
                Internal_SetTextValue(string.Empty);
            }

            Input.Value = value;
        }

        protected override void SetMultiValue(bool multiValue)
        {
            base.SetMultiValue(multiValue);
            // The handle is hidden for mixed values, so no position is shown.
            Input.Input.handleRect.gameObject.SetActive(!multiValue);
        }

        public override void StoreCurrentValue()
        {
            if (!_ignoreStore)
            {
                base.StoreCurrentValue();
            }
        }

        private void Update()
        {
            var inputFocused = _textInput.Input.isFocused;

            _textMultiValueIndicator.enabled = IsMultiValue && !inputFocused;

            // The text is rounded to at most two decimals: 3.14159 shows as 3.14, and 2.5 stays
            // 2.5.
            var currentTextValue = Input.Value.ToString("0.##", CultureInfo.InvariantCulture);
            if (!IsMultiValue && !inputFocused &&
                currentTextValue != _textInput.Value)
            {
                Internal_SetTextValue(currentTextValue);
            }
            else if (IsMultiValue)
            {
                Internal_SetTextValue(string.Empty);
            }
        }

        private bool TryGetTextValue(out float value)
        {
            value = 0;
            // Commas count as decimal points, so "1,5" becomes 1.5. A value outside the range is
            // clamped, so 150 on a 0 to 100 slider becomes 100.
            if (!_textInput.Value.Replace(',', '.').TryParseFloatIgnoreCulture(out value))
            {
                return false;
            }

            value = Mathf.Clamp(value, Input.minValue, Input.maxValue);
            return true;
        }

        protected override float GetDefaultInputValue() => 0;

        private void Internal_SetTextValue(string value)
        {
            _ignoreStore = true;
            _textInput.SetValueWithoutNotify(value);
            _ignoreStore = false;
        }
    }
}
