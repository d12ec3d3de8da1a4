/*
 * Edits a string property with an input field configured from the property: multi-line or
 * single-line, word-wrapped, and read-only when the property is. Edits are reported straight to
 * OnValueChanged, while values loaded from instances are set without notify. A graphic marks mixed
 * values while the field is not focused.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRProj
{
    public class TextPropertyDrawer : PropertyDrawer<UndoInputField, string, TextProperty>
    {
        private bool _initialized;
        [SerializeField] private Graphic _multiValueIndicator;

        protected override string Internal_GetInputValue() => Input.Value;

        protected override void InitInput(UndoInputField input)
        {
            var tmpInput = input.Input;
            tmpInput.lineType = Property.Multiline
                                 ? TMPro.TMP_InputField.LineType.MultiLineNewline
                                 : TMPro.TMP_InputField.LineType.SingleLine;
            tmpInput.textComponent.enableWordWrapping = true;
            tmpInput.readOnly = Property.IsReadOnly;
            input.onValueChanged.AddListener(OnValueChanged);
        }
        
        protected override void SetMultiValue(bool multiValue)
        {
            base.SetMultiValue(multiValue);
            _multiValueIndicator.enabled = multiValue;
        }
        
        private void Update()
        {
            _multiValueIndicator.enabled = IsMultiValue && !Input.Input.isFocused;
        }

        protected override void Internal_SetInputValue(string value)
        {
            Input.SetValueWithoutNotify(value);
            // On the first load only, the object is toggled off and on once; _initialized stops
            // this from repeating on later loads.
            if (!_initialized)
            {
                gameObject.SetActive(false);
                gameObject.SetActive(true);
                _initialized = true;
            }
        }
    }
}
