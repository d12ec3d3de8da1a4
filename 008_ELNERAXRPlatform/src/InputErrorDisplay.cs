/*
 * Shows one validation error beside an input. Show enables the input's outline, activates this
 * object, sets localized text built from the error code and rebuilds the layouts. Hide reverses
 * the activation and the outline.
 */
using ELNERA.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRPlatform {
    public class InputErrorDisplay : MonoBehaviour {
        public const string ERROR_FORMAT = "{0}";
        public Outline Outline { get; set; }
        
        private RectTransform _parent;
        private RectTransform _transform;

        public TextMeshProUGUI ErrorsText;

        private void Awake() {
            _transform = (RectTransform)transform;
            _parent = (RectTransform)transform.parent;
        }

        public void Show(string message) {
            // A code such as "EMAIL.Length" yields the text "• {Text.Validation.EMAIL.Length}".
            string errorText = "• {Text.Validation." + message + "}";

            Outline.enabled = true;
            gameObject.SetActive(true);
            ErrorsText.SetLocalizedText(errorText);
            // Rebuilding this object and then its parent lets the new text size reach the
            // surrounding layout in the same frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_transform);
            LayoutRebuilder.ForceRebuildLayoutImmediate(_parent);
        }

        public void Hide() {
            gameObject.SetActive(false);
            Outline.enabled = false;
        }
    }
}
