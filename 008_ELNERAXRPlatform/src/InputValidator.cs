/*
 * Base component for validators. Reset derives Code from the object and class names: an object
 * EMAIL_INPUT with a LengthValidator gets "EMAIL.Length".
 */
using UnityEngine;

namespace ELNERA.XRPlatform {
    public abstract class InputValidator : MonoBehaviour, IInputValidator {
        [SerializeField]
        private string _code;

        public string Code => _code;

        public abstract bool IsValid(string input);

        private void Reset()
        {
            _code = name.Replace("_INPUT", "") + "." + GetType().Name.Replace("Validator", "");
        }
    }
}
