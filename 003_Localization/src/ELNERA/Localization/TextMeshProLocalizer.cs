/*
 * Writes localized text into the TextMeshPro UI component on the same object.
 */
using TMPro;

using UnityEngine;

namespace ELNERA.Localization
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class TextMeshProLocalizer : TextLocalizer
    {
        private TextMeshProUGUI _text;

        /// <summary>
        /// Fetched lazily because Locate can run from OnEnable or a Value assignment before
        /// anything else here has been set up.
        /// </summary>
        public TextMeshProUGUI TextComponent
        {
            get
            {
                if (_text == null)
                {
                    _text = GetComponent<TextMeshProUGUI>();
                }

                return _text;
            }
        }

        protected override void UpdateText(string text) { TextComponent.text = text; }
    }
}
