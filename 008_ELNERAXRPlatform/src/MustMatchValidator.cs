/*
 * Passes only when the input equals OtherInput's text exactly, case included.
 */
using UnityEngine;

namespace ELNERA.XRPlatform {
    public class MustMatchValidator : InputValidator {
        public TMPro.TMP_InputField OtherInput;
        
        public override bool IsValid(string input) {
            return input == OtherInput.text;
        }
    }
}
