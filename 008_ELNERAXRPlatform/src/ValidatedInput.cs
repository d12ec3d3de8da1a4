/*
 * Checks the field's text against every IInputValidator on the same object, in component order,
 * and stops at the first failure. When errors are requested, that validator's Code goes to the
 * linked error display. On success, or with errors off, the display is hidden.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRPlatform {
    [RequireComponent(typeof(TMP_InputField))]
    public class ValidatedInput : MonoBehaviour {
        private TMP_InputField _input;

        public InputErrorDisplay ErrorsDisplay;
        
        private Outline _outline;

        private void Awake() {
            _input = GetComponent<TMP_InputField>();
            _outline = GetComponent<Outline>();

            // Hands its Outline to the display, which turns it on in Show and off in Hide.
            ErrorsDisplay.Outline = _outline;
            ErrorsDisplay.Hide();
        }

        public bool Validate(bool showErrors = true) {
            string errorMessage = null;
            var failedValidation = false;

            var validators = GetComponents<IInputValidator>();
            foreach (var validator in validators) {
                if (!validator.IsValid(_input.text)) {
                    errorMessage = validator.Code;
                    failedValidation = true;
                    break;
                }
            }

            if (failedValidation & showErrors) {
                ErrorsDisplay.Show(errorMessage);
            }
            else {
                ErrorsDisplay.Hide();
            }

            return !failedValidation;
        }
    }
}
