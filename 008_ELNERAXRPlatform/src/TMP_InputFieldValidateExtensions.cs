/*
 * Lets a TMP_InputField be validated directly by delegating to its ValidatedInput component. A
 * field without one always counts as invalid.
 */
using TMPro;
using UnityEngine.UI;

namespace ELNERA.XRPlatform {
    public static class TMP_InputFieldValidateExtensions {
        public static bool Validate(this TMP_InputField input, bool showErrors = true) {
            var validator = input.GetComponent<ValidatedInput>();
            if (validator == null) {
                return false;
            }

            return validator.Validate(showErrors);
        }
    }
}
